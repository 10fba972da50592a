/*
 * Remoting endpoint for callbacks, where every method forwards its arguments unchanged to the
 * static conPostTesterProxy.PostTester and IsReady returns that wrapper's answer. conManager and
 * conProcessorV60 hold a proxy of this type obtained from the PostTester's IPC URL, so their calls
 * run in the process that serves that URL.
 */
using System;

namespace Veltelio.Postprocessor.Main.Connector
{
	public class conPostTesterMethods : MarshalByRefObject
	{
        public void OnProgress(int a_iStep, int a_iTotal, int a_iStage)
        {
            conPostTesterProxy.PostTester.FireOnProgress(a_iStep, a_iTotal, a_iStage);
        }

        public void OnMessage(int a_iErrorCode, String a_sDescription)
        {
            conPostTesterProxy.PostTester.FireOnMessage(a_iErrorCode, a_sDescription);
        }

        public void OnError(int a_iErrorCode, String a_sDescription, int a_iStage)
        {
            conPostTesterProxy.PostTester.FireOnError(a_iErrorCode, a_sDescription, a_iStage);
        }

        public void OnCompleted(int a_iStep, int a_iTotal, int a_iStage, int a_iErrorCode)
        {
            conPostTesterProxy.PostTester.FireOnCompleted(a_iStep, a_iTotal, a_iStage, a_iErrorCode);
        }

        /// <summary>
        /// The result travels back to the remote caller; conManager does not use it.
        /// </summary>
        public bool IsReady(String a_sLibraryPath)
        {
            return conPostTesterProxy.PostTester.FireIsReady(a_sLibraryPath);
        }

        public void OnLoad()
        {
            conPostTesterProxy.PostTester.FireOnLoad();
        }

        public void OnClose()
        {
            conPostTesterProxy.PostTester.FireOnClose();
        }
	}
}
