/*
 * Lets any exception log itself through CrashFileLogger, with optional context text.
 */
using System;

namespace Soltenor.Utilities.Logs
{
    public static class ExceptionLogExtensions
    {
        public static void Log(this Exception exception, string context = null)
        {
            CrashFileLogger.Log(exception, context);
        }
    }
}
