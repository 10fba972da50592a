/*
 * Runs the connector side of a two-process IPC link and drives the loaded processor. Initialize
 * publishes conConnectorMethods on a port named from the connection GUID and gets a proxy to the
 * PostTester's conPostTesterMethods. Remote calls then pass through conConnectorProxy and the
 * conConnector delegates into the Connector_* handlers here. Connector_OnInitialize must run
 * before processing, because it creates the m_processor that processing, the timer and Dispose
 * use.
 */
using System;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Runtime.Remoting.Lifetime;
using System.Collections;
using System.Security.Principal;
using System.Timers;
using System.Windows.Forms;

namespace Veltelio.Postprocessor.Main.Connector
{
    public class conManager: IDisposable, ILogWriter, ISponsor
    {
	    protected IpcChannel m_channel;
        protected conProcessorV60 m_processor;
        protected conConnector m_connector;
        protected conPostTesterMethods m_postTester;
        protected conMainForm m_form;
        /// <summary>
        /// 200000 × 1.05 = 210000 ms, so readiness is resent about every 210 seconds.
        /// </summary>
        protected System.Timers.Timer m_timer = new System.Timers.Timer(200000 * 1.05);
        protected string m_sConnectionGuid;
        
        public conManager()
	    {
	    }

        /// <summary>
        /// The PostTester must use the same GUID, because both IPC port names append it.
        /// </summary>
        public void Initialize(string a_sGuid)
        {
            m_sConnectionGuid = a_sGuid;

            m_connector = new conConnector();
            m_connector.OnDestroy = new Action(Connector_OnDestroy);
            m_connector.OnInitialize = new Action<String, eExternalProcessorType>(Connector_OnInitialize);
            m_connector.OnProcessOptfile = new Action<String, String, String>(Connector_OnProcessOptfile);
            m_connector.Ping = new Action(Connector_OnPing);
            ((ILease)m_connector.InitializeLifetimeService()).Register(this, new TimeSpan(40, 40, 0));

            IDictionary channelProperties = new Hashtable();
            channelProperties["portName"] = "Veltelio.Connector" + m_sConnectionGuid;
            using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
            {
                // Limits access to the port to the current Windows account.
                channelProperties["authorizedGroup"] = currentIdentity.Name;
            }
            m_channel = new IpcChannel(channelProperties, null, null);
            // Channel security is requested unless the code is running on Mono.
            ChannelServices.RegisterChannel(m_channel, Type.GetType("Mono.Runtime") == null);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(conConnectorMethods),
                "conConnectorMethods.rem", WellKnownObjectMode.Singleton);
		
            conConnectorProxy.Connector = m_connector;
            
		    m_postTester = (conPostTesterMethods)Activator.GetObject(typeof(conPostTesterMethods),
                "ipc://Veltelio.PostTester" + m_sConnectionGuid + "/conPostTesterMethods.rem");

            WriteLog("Loading...");
            // OnLoad runs on its own thread so that Initialize returns and the message loop can
            // start. A failure is logged and retried once after 100 ms, and a second failure ends
            // the application.
            Thread t = new Thread(new ThreadStart(
                () =>
                {
                    try
                    {
                        m_postTester.OnLoad();
                    }
                    catch (Exception e)
                    {
                        WriteLog(e.Message);
                        Thread.Sleep(100);
                        try
                        {
                            m_postTester.OnLoad();
                        }
                        catch (Exception ex)
                        {
                            Application.Exit();
                        }
                    }
                }
                
                ));
            t.Priority = ThreadPriority.Highest;
            t.Start();

            m_timer.Elapsed += new ElapsedEventHandler(m_timer_Elapsed);
            m_timer.Start();
        }

        /// <summary>
        /// Resends the loaded library path as a readiness call on each tick.
        /// </summary>
        private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_postTester.IsReady(m_processor.LibraryPath);
            m_timer.Start();
        }

        public conMainForm MainForm { get { return m_form; } set { m_form = value; } }

        /// <summary>
        /// Without a form, nothing is formatted or shown. Otherwise the line is prepended so the
        /// newest entry is on top, and the write is invoked on the UI thread when the call comes
        /// from a timer or remoting thread.
        /// </summary>
        public void WriteLog(String a_str, params String[] a_arrParams)
        {
            if (m_form != null)
            {
                String sLine = String.Format(a_str, a_arrParams);
                MethodInvoker write = () => m_form.TextBox.Text = sLine + "\n" + m_form.TextBox.Text;
                if (m_form.InvokeRequired) m_form.Invoke(write); else write();
            }
        }

        /// <summary>
        /// Reached through conConnector.Destroy, either remotely or from its Dispose; disposes the
        /// processor, then ends the message loop.
        /// </summary>
        protected void Connector_OnDestroy()
        {
            m_processor.Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Chooses the adapter by mode: V60 and V62 share conProcessorV60, V64 and V66 get
        /// subclasses, and any other mode exits without loading anything. For example, V62 creates
        /// conProcessorV60, loads processor.dll from a_sLibraryPath and then reports readiness.
        /// </summary>
        protected void Connector_OnInitialize(String a_sLibraryPath, eExternalProcessorType a_mode)
        {
            if (a_mode == eExternalProcessorType.V60 ||
                    a_mode == eExternalProcessorType.V62)
                {
                    m_processor = new conProcessorV60();
                    WriteLog("conProcessorV60 created.");
                }
                else if (a_mode == eExternalProcessorType.V64)
                {
                    m_processor = new conProcessorV64();
                    WriteLog("conProcessorV64 created.");
                }
                else if (a_mode == eExternalProcessorType.V66)
                {
                    m_processor = new conProcessorV66();
                    WriteLog("conProcessorV66 created.");
                }
                else
                {
                    Application.Exit();
                    return;
                }
            if (m_form != null)
                m_form.Text = string.Format("Connector to {0}", a_sLibraryPath);
            m_processor.Init(a_sLibraryPath, m_postTester, this);
            WriteLog("Loaded Library: {0}.", a_sLibraryPath);
            m_postTester.IsReady(a_sLibraryPath);
        }

        /// <summary>
        /// Runs on the remoting thread until processing ends; results reach the PostTester through
        /// the processor's event handlers, not through a return value.
        /// </summary>
        public void Connector_OnProcessOptfile(String a_sOptfilePath, String a_sSourcePath, String a_sOutputPath)
        {
            WriteLog("Processing Started: \nOptfile {0} \nCldata {1}", a_sOptfilePath, a_sSourcePath);
            m_processor.ProcessOptfile(a_sOptfilePath, a_sSourcePath, a_sOutputPath);
        }

        public void Connector_OnPing()
        {
            WriteLog("Connector is Ready");
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_processor.Dispose();
        }

        #endregion

        #region ISponsor Members

        /// <summary>
        /// Each renewal request is granted four more minutes.
        /// </summary>
        public TimeSpan Renewal(ILease lease)
        {
            return new TimeSpan(0, 4, 0);
        }

        #endregion
    }

}
