/*
 * Exports an ILogger whose Error writes the exception to the crash file and then passes its text
 * to WriteLog, whose body is empty.
 */
using System;

namespace Soltenor.Utilities.Logs
{
    [global::System.ComponentModel.Composition.Export(typeof(ILogger))]
    internal class OutputLogger : ILogger
    {
        internal const string InfoCategory = "Info";
        internal const string ErrorCategory = "Error";

        public void Info(string message)
        {
            WriteLog(InfoCategory, message);
        }

        public void Error(Exception exception)
        {
            // A null exception is safe in LogToFile, but the next line throws
            // NullReferenceException on it.
            CrashFileLogger.LogToFile(exception);
            WriteLog(ErrorCategory, exception.ToString());
        }

        private static void WriteLog(string category, string message)
        {
        }
    }
}
