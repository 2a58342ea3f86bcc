/*
 * Tracks whether setting events should be suppressed by combining a per-thread nesting count,
 * raised by Suppress and lowered by disposing its handle, with a process-wide startup flag that
 * cannot be turned on again once startup suppression has ended.
 */
using System;

namespace Soltenor.Core.AppSettings.Implementations
{
    public static class AppSettingEventSuppression
    {
        /// <summary>
        /// ThreadStatic gives each thread its own count of nested Suppress scopes, so suppression
        /// opened on one thread does not affect another.
        /// </summary>
        [ThreadStatic]
        private static int _depth;

        private static volatile bool _startupActive;
        private static volatile bool _startupEnded;

        public static bool IsSuppressed => _depth > 0 || _startupActive;

        public static IDisposable Suppress()
        {
            _depth++;
            return new Releaser();
        }

        public static void BeginStartupSuppression()
        {
            if (_startupEnded)
            {
                return;
            }

            _startupActive = true;
        }

        public static void EndStartupSuppression()
        {
            _startupEnded = true;
            _startupActive = false;
        }

        private sealed class Releaser : IDisposable
        {
            private bool _disposed;

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                if (_depth > 0)
                {
                    _depth--;
                }
            }
        }
    }
}
