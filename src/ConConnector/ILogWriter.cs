/*
 * Logging contract taking a format string and its arguments.
 */
using System;

namespace Veltelio.Postprocessor.Main.Connector
{
	public interface ILogWriter
	{
        void WriteLog(String a_str, params String[] a_arrParams);
    }
}
