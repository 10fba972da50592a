namespace Veltelio.Postprocessor.Main.Connector
{
	public abstract class conConnectorProxy
	{
        protected static IConnectorWrapper s_conector;
        public static string m_sLibraryPath;
        public static IConnectorWrapper Connector 
        {
            get
            {
                return s_conector;
            }
            set
            {
                s_conector = value;
            }
        }
	}
}
