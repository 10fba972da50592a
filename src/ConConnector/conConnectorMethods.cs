/*
 * Remoting entry point published as a singleton. The remoting runtime creates it with no
 * arguments, so each method reaches the live connector through the static
 * conConnectorProxy.Connector. Initialize and ProcessOptfile return true once the forwarded call
 * returns without throwing.
 */
using System;

namespace Veltelio.Postprocessor.Main.Connector
{
    public class conConnectorMethods : MarshalByRefObject
    {
        public bool Initialize(String a_sLibraryPath, eExternalProcessorType a_eMode)
        {
            conConnectorProxy.Connector.Initialize(a_sLibraryPath, a_eMode);
            return true;
        }

        public bool ProcessOptfile(String a_sOptfilePath, String a_sSourcePath, String a_sOutputPath)
        {
            conConnectorProxy.Connector.ProcessOptfile(a_sOptfilePath, a_sSourcePath, a_sOutputPath);
            return true;
        }

        public void Destroy()
        {
            conConnectorProxy.Connector.Destroy();
        }

        public void Ping()
        {
            conConnectorProxy.Connector.PingConnector();
        }
    }
}
