/*
 * Exception carrying no message or data; callers can tell it apart by type alone.
 */
using System;

namespace Soltenor.Core.Exceptions
{
    public class NetworkBusyException : Exception
    {
        public NetworkBusyException()
        {
        }
    }
}
