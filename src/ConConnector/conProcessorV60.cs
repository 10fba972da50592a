/*
 * Adapter that drives an external processor assembly purely through reflection. Init loads
 * processor.dll from the given folder, creates the type named by ProcessorFullType, binds its
 * OnCompleted, OnProgress, OnMessage and OnError events to handler methods of this class by name,
 * then calls the PostInit hook. Each handler logs a line and relays the event to the PostTester
 * proxy. ProcessOptfile sets the three paths, pushes m_replacedMap through SetParameter and calls
 * Process. Subclasses change the type name, the map and PostInit.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Veltelio.Postprocessor.Main.Connector
{
	public class conProcessorV60 : IDisposable
	{
        /// <summary>
        /// Name/value pairs sent through SetParameter before every Process call; the map is filled
        /// once, in Init.
        /// </summary>
        protected Dictionary<String, String> m_replacedMap = new Dictionary<string, string>();

        protected object m_processor;
        protected conPostTesterMethods m_postTester;
        protected Type m_procType;
        protected Assembly m_asm;

        protected EventInfo m_eiOnMessage;
        protected EventInfo m_eiOnError;
        protected EventInfo m_eiOnCompleted;
        protected EventInfo m_eiOnProgress;


        protected Delegate m_delegateOnMessage;
        protected Delegate m_delegateOnError;
        protected Delegate m_delegateOnCompleted;
        protected Delegate m_delegateOnProgress;

        protected String m_sLibraryPath;
        protected ILogWriter m_logger;

        protected bool m_bDisposed;
        protected virtual String ProcessorFullType
        {
            get 
            {
                return "Veltelio.Postprocessor.Main.Processor.prcProcessor"; 
            }
        }

        /// <summary>
        /// Uses Dictionary.Add, so it must run once per instance; a second run throws
        /// ArgumentException on the duplicate keys.
        /// </summary>
        protected virtual void FillReplacedMap()
        {
            m_replacedMap.Add("PM", "1.1.1111.1");
            m_replacedMap.Add("CD", "01/01/01");
            m_replacedMap.Add("CT", "00:00");
            m_replacedMap.Add("UC", "User");
        }

        /// <summary>
        /// GetType returns null for an unknown name, and CreateInstance then throws; the type needs
        /// a public parameterless constructor.
        /// </summary>
        protected virtual void CreateInstance()
        {
            m_procType = m_asm.GetType(ProcessorFullType);
            m_processor = Activator.CreateInstance(m_procType);
        }

        /// <summary>
        /// Order matters: CreateInstance sets m_procType, which the event lookups need, and
        /// PostInit runs last so that subclasses see a processor with its handlers attached. For
        /// example, a_sLibraryPath "lib" yields "lib\processor.dll" on Windows.
        /// </summary>
        public virtual void Init(String a_sLibraryPath, conPostTesterMethods a_postTester, ILogWriter a_logger)
        {
            m_sLibraryPath = System.IO.Path.Combine(a_sLibraryPath, "processor.dll");
            m_postTester = a_postTester;
            m_logger = a_logger;

            m_asm = Assembly.LoadFrom(m_sLibraryPath);
            FillReplacedMap();
            CreateInstance();
            m_eiOnCompleted =  m_procType.GetEvent("OnCompleted");
            // Binds by method name, so the event's handler type must match the handler's signature
            // or CreateDelegate throws; a missing event makes GetEvent return null and the next
            // call throw.
            m_delegateOnCompleted = Delegate.CreateDelegate(m_eiOnCompleted.EventHandlerType, this, "m_processor_OnCompleted");
            m_eiOnCompleted.AddEventHandler(m_processor, m_delegateOnCompleted);
            
            m_eiOnProgress = m_procType.GetEvent("OnProgress");
            m_delegateOnProgress = Delegate.CreateDelegate(m_eiOnProgress.EventHandlerType, this, "m_processor_OnProgress");
            m_eiOnProgress.AddEventHandler(m_processor, m_delegateOnProgress);


            m_eiOnMessage = m_procType.GetEvent("OnMessage");
            m_delegateOnMessage = Delegate.CreateDelegate(m_eiOnMessage.EventHandlerType, this, "m_processor_OnMessage");
            m_eiOnMessage.AddEventHandler(m_processor, m_delegateOnMessage);
            
            m_eiOnError = m_procType.GetEvent("OnError");
            m_delegateOnError = Delegate.CreateDelegate(m_eiOnError.EventHandlerType, this, "m_processor_OnError");
            m_eiOnError.AddEventHandler(m_processor, m_delegateOnError);

            PostInit();
        }

        protected virtual void PostInit()
        {
        }

        /// <summary>
        /// Called on every ProcessOptfile, so the same pairs are resent on each run; an empty map
        /// makes no SetParameter call.
        /// </summary>
        protected virtual void PreProcess()
        {
            foreach (KeyValuePair<String, String> pair in m_replacedMap)
            {
                m_procType.GetMethod("SetParameter").Invoke(m_processor, new object[] { pair.Key, pair.Value });
            }
        }

        /// <summary>
        /// The three paths are set before PreProcess and outside the try, so a missing property or
        /// a failing setter throws to the caller instead of being reported.
        /// </summary>
        public virtual void ProcessOptfile(String a_sOptfilePath, String a_sSourcePath, String a_sOutputPath)
        {
            m_procType.GetProperty("OptionFile").GetSetMethod().Invoke(m_processor, new object[]{ a_sOptfilePath});
            m_procType.GetProperty("SourceFile").GetSetMethod().Invoke(m_processor, new object[]{ a_sSourcePath});
            m_procType.GetProperty("OutputFile").GetSetMethod().Invoke(m_processor, new object[]{ a_sOutputPath});
            
            PreProcess();
			try{
            // Process is invoked with a single null argument, so it must take exactly one
            // parameter.
            m_procType.GetMethod("Process").Invoke(m_processor, new object[1]);
			}
            catch(Exception ex)
            {
                // MethodInfo.Invoke wraps the processor's own exceptions in
                // TargetInvocationException, so the inner message is the useful one. Other
                // failures, such as a parameter-count mismatch, arrive unwrapped. Both cases are
                // reported with error code 0 and stage 0.
                if (ex.InnerException != null)
                {
                    m_logger.WriteLog("Error: {0}.", ex.InnerException.Message);
                    m_postTester.OnError(0, ex.InnerException.Message, 0);
                }
                else
                {
                    m_logger.WriteLog("Error: {0}.", ex.Message);
                    m_postTester.OnError(0, ex.Message, 0);                    
                }
            }
        }

        /// <summary>
        /// Each handler logs locally, then forwards the same arguments to the PostTester over IPC,
        /// on whatever thread the processor raises the event.
        /// </summary>
        private void m_processor_OnProgress(int a_iStep, int a_iTotal, int a_iStage)
        {
            m_logger.WriteLog("Processed records: {0}.", a_iStep.ToString());
            m_postTester.OnProgress(a_iStep, a_iTotal, a_iStage);
        }

        public void m_processor_OnMessage(int a_iErrorCode, String a_sDescription)
        {
            m_logger.WriteLog("Message: {0}.", a_sDescription);
            m_postTester.OnMessage(a_iErrorCode, a_sDescription);
        }

        public void m_processor_OnError(int a_iErrorCode, String a_sDescription, int a_iStage)
        {
            m_logger.WriteLog("Error: {0} - {1}.", a_iErrorCode.ToString(), a_sDescription);
            m_postTester.OnError(a_iErrorCode, a_sDescription, a_iStage);
        }

        public void m_processor_OnCompleted(int a_iStep, int a_iTotal, int a_iStage, int a_iErrorCode)
        {
            m_logger.WriteLog("Completed");
            m_postTester.OnCompleted(a_iStep, a_iTotal, a_iStage, a_iErrorCode);
        }

        #region IDisposable Members

        /// <summary>
        /// Detaches the four handlers before disposing the processor, and disposes m_processor only
        /// when it implements IDisposable; a repeated call does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (!m_bDisposed)
            {
                m_eiOnError.RemoveEventHandler(m_processor, m_delegateOnError);
                m_eiOnCompleted.RemoveEventHandler(m_processor, m_delegateOnCompleted);
                m_eiOnMessage.RemoveEventHandler(m_processor, m_delegateOnMessage);
                m_eiOnProgress.RemoveEventHandler(m_processor, m_delegateOnProgress);

                m_delegateOnError = null;
                m_delegateOnCompleted = null;
                m_delegateOnMessage = null;
                m_delegateOnProgress = null;

                m_eiOnError = null;
                m_eiOnCompleted = null;
                m_eiOnMessage = null;
                m_eiOnProgress = null;

                IDisposable disp;
                disp = m_processor as IDisposable;
                if (disp != null)
                    disp.Dispose();
                m_bDisposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Full path of processor.dll, not the folder that was passed to Init.
        /// </summary>
        public String LibraryPath { get { return m_sLibraryPath; } }
    }
}
