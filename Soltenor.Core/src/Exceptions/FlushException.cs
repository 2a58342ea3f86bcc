/*
 * Exception with a required message and an optional inner exception, through its two constructors.
 */
using System;

namespace Soltenor.Core.Exceptions
{
    public class FlushException : Exception
    {
        public FlushException(string message)
            : base(message)
        {
        }

        public FlushException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
