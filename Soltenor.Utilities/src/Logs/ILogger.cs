/*
 * Writes informational messages and records exceptions as errors.
 */
using System;

namespace Soltenor.Utilities.Logs
{
    public interface ILogger
    {
        void Info(string message);
        void Error(Exception exception);
    }
}
