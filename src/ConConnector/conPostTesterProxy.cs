/*
 * Static slot holding the wrapper that every conPostTesterMethods call forwards to.
 */
namespace Veltelio.Postprocessor.Main.Connector
{
	public abstract class conPostTesterProxy
	{
		private static IPostTesterWrapper s_postTester;
		
		public static IPostTesterWrapper PostTester 
		{
			get
			{
				return s_postTester;
			}
			set
			{
				s_postTester = value;
			}
		}
	}
}
