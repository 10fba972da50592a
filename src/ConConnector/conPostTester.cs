/*
 * Delegate-backed implementation of IPostTesterWrapper: each Fire method invokes the matching
 * public delegate when it is set and does nothing otherwise. FireOnCompletedPartial is an extra
 * entry that the interface does not declare. Because it is a MarshalByRefObject, an instance is
 * reached by reference across remoting boundaries.
 */
using System;

namespace Veltelio.Postprocessor.Main.Connector
{
	public class conPostTester : MarshalByRefObject, IPostTesterWrapper
	{
        #region IPostTesterWrapper Members

        public Action<int, int, int> OnProgress;
        public Action<int, String> OnMessage;
        public Action<int, String, int> OnError;
        public Action<int, int, int, int> OnCompleted;
        public Action<String> OnCompletedPartial;
        public Action OnLoad;
        public Action OnClose;
        /// <summary>
        /// Answers whether the given library path is ready; its result becomes the result of
        /// FireIsReady.
        /// </summary>
        public Predicate<String> IsReady;

        public void FireOnProgress(int a_iStep, int a_iTotal, int a_iStage)
        {
            if (OnProgress != null)
                OnProgress(a_iStep, a_iTotal, a_iStage);
        }

        public void FireOnMessage(int a_iErrorCode, String a_sDescription)
        {
            if (OnMessage != null)
                OnMessage(a_iErrorCode, a_sDescription);
        }

        public void FireOnError(int a_iErrorCode, String a_sDescription, int a_iStage)
        {
            if (OnError != null)
                OnError(a_iErrorCode, a_sDescription, a_iStage);
        }

        public void FireOnCompleted(int a_iStep, int a_iTotal, int a_iStage, int a_iErrorCode)
        {
            if (OnCompleted != null)
                OnCompleted(a_iStep, a_iTotal, a_iStage, a_iErrorCode);
        }

        public void FireOnCompletedPartial(String a_sFileName)
        {
            if (OnCompletedPartial != null)
                OnCompletedPartial(a_sFileName);
        }

        /// <summary>
        /// For example, with IsReady unset, FireIsReady(path) yields false without looking at the
        /// path.
        /// </summary>
        public bool FireIsReady(String a_sLibraryPath)
        {
            return IsReady != null ? IsReady(a_sLibraryPath) : false;
        }

        public void FireOnLoad()
        {
            if (OnLoad != null)
                OnLoad();
        }

        public void FireOnClose()
        {
            if (OnClose != null)
                OnClose();
        }

        #endregion
    }
}
