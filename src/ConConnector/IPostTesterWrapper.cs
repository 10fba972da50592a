/*
 * Callback contract toward the test host: progress, messages, errors and completion with step,
 * total and stage counters, plus load, close and a readiness query.
 */
using System;


namespace Veltelio.Postprocessor.Main.Connector
{
	public interface IPostTesterWrapper
    {
        void FireOnProgress(int a_iStep, int a_iTotal, int a_iStage);
        void FireOnMessage(int a_iErrorCode, String a_sDescription);
        void FireOnError(int a_iErrorCode, String a_sDescription, int a_iStage);
        void FireOnCompleted(int a_iStep, int a_iTotal, int a_iStage, int a_iErrorCode);
        void FireOnLoad();
        void FireOnClose();
        bool FireIsReady(string a_sLibraryPath);
    }
}
