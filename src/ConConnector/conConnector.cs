/*
 * Connector object served over remoting, where each interface call is forwarded to a delegate that
 * conManager assigns. An unassigned delegate turns its call into a no-op. The inherited timer from
 * conRemotingPinger fires Ping on each tick, and PingConnector fires it on demand. Dispose routes
 * through Destroy.
 */
using System;
using System.Timers;


namespace Veltelio.Postprocessor.Main.Connector
{
	public class conConnector : conRemotingPinger, IConnectorWrapper
	{
        #region IConnectorWrapper Members

        public Action<String, String, String> OnProcessOptfile;
        public Action<String, eExternalProcessorType> OnInitialize;
        public Action OnDestroy;
        public Action Ping;
        public void Initialize(String a_sLibraryPath, eExternalProcessorType a_mode)
        {
            if (OnInitialize != null)
                OnInitialize(a_sLibraryPath, a_mode);
        }

        public void ProcessOptfile( String a_sOptfilePath, String a_sSourcePath, String a_sOutputPath)
        {
            if (OnProcessOptfile != null)
                OnProcessOptfile(a_sOptfilePath, a_sSourcePath, a_sOutputPath);
        }

        public void Destroy()
        {
            if (OnDestroy != null)
                OnDestroy();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Destroy();
        }

        #endregion

        /// <summary>
        /// Runs on a timer thread about every 180 seconds rather than on a caller's thread, and
        /// restarts the timer after each ping.
        /// </summary>
        protected override void m_timer_Elapsed(object sender, ElapsedEventArgs e) {
            if (Ping != null)
                Ping();

            m_timer.Start();
        }
        
        public void PingConnector()
        {
            if (Ping != null)
                Ping();
        }
    }
}
