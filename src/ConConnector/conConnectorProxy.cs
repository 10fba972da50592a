/*
 * Static holder that links the remotely created conConnectorMethods to the connector instance; it
 * stays null until conManager assigns it.
 */
namespace Veltelio.Postprocessor.Main.Connector
{
	public abstract class conConnectorProxy
	{
        protected static IConnectorWrapper s_connector;
        public static string m_sLibraryPath;
        public static IConnectorWrapper Connector 
        {
            get
            {
                return s_connector;
            }
            set
            {
                s_connector = value;
            }
        }
	}
}
