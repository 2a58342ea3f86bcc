using System;
using System.IO;

namespace Soltenor.Utilities.Extensions
{
    public static class ExceptionExtensions
    {
        private const int ErrorHandleDiskFull = 0x27;
        private const int ErrorDiskFull = 0x70;

        /// <summary>
        /// An IOException carrying the Win32 disk-full code, so <see cref="IsDiskFull"/> knows it.
        /// </summary>
        public static IOException CreateDiskFullException(string message)
        {
            return new IOException(message, unchecked((int)0x80070000 | ErrorDiskFull));
        }

        /// <summary>
        /// True when this exception or one of its inner exceptions reports a full disk.
        /// </summary>
        public static bool IsDiskFull(this Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                var code = e.HResult & 0xFFFF;
                if (e is IOException && (code == ErrorDiskFull || code == ErrorHandleDiskFull))
                    return true;
            }
            return false;
        }
    }
}
