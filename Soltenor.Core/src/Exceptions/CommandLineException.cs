/*
 * Exception carrying only a caller-supplied message, with no inner exception.
 */
using System;

namespace Soltenor.Core.Exceptions
{
    public class CommandLineException : Exception
    {
        public CommandLineException(string message) : base(message)
        {
        }
    }
}
