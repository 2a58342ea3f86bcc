/*
 * Exception built from a single message string and nothing else.
 */
using System;

namespace Soltenor.Core.Exceptions
{
    public class ReportException : Exception
    {
        public ReportException(string message)
            : base(message)
        {
        }
    }
}
