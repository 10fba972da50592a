/*
 * Declares the processor version selector and the connector contract: initialize with a library
 * path and mode, process an optfile, destroy, and ping.
 */
using System;


namespace Veltelio.Postprocessor.Main.Connector
{
	public enum eExternalProcessorType
    {
        None = 0,
        Current = 1,
        NotSupported = 2,
        V40 = 3,
        V60 = 4,
        V62 = 5,
        V64 = 6,
        V66 = 7
    }
    public interface IConnectorWrapper : IDisposable
    {
        void Initialize(String a_sLibraryPath, eExternalProcessorType a_mode);
        void ProcessOptfile(String a_sOptfilePath, String a_sSourcePath, String a_sOutputPath);
        void Destroy();
        void PingConnector();
    }
}
