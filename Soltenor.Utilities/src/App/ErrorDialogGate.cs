/*
 * Lets only one error dialog run at a time and filters out repeats, with all shared state guarded
 * by one static lock. TryEnter claims a single process-wide slot and Exit frees it, so each
 * successful TryEnter must be paired with Exit or every later caller is refused.
 * ShouldSuppressDuplicate keeps a time-ordered list of recent messages for three seconds, holding
 * at most sixteen.
 */
using System;
using System.Collections.Generic;

namespace Soltenor.Utilities.App
{
    /// <summary>
    /// Makes sure that only one error dialog is shown at a time.
    /// </summary>
    public static class ErrorDialogGate
    {
        private static readonly object _lock = new object();
        private static readonly TimeSpan _duplicateWindow = TimeSpan.FromSeconds(3);
        private const int _recentCapacity = 16;

        private static bool _active;

        private static readonly LinkedList<KeyValuePair<string, DateTime>> _recent = new LinkedList<KeyValuePair<string, DateTime>>();

        public static bool TryEnter()
        {
            lock (_lock)
            {
                if (_active)
                {
                    return false;
                }

                _active = true;
                return true;
            }
        }

        public static void Exit()
        {
            lock (_lock)
            {
                _active = false;
            }
        }

        public static bool IsActive
        {
            get
            {
                lock (_lock)
                {
                    return _active;
                }
            }
        }

        /// <summary>
        /// Returns true when the same content was already reported within the recent window,
        /// so repeated failures don't show back-to-back dialogs.
        /// </summary>
        public static bool ShouldSuppressDuplicate(string content)
        {
            // Null or empty content is never suppressed and never recorded.
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            var now = DateTime.UtcNow;
            lock (_lock)
            {
                // Entries are appended in time order, so pruning from the front can stop at the
                // first entry still inside the window.
                while (_recent.First != null && now - _recent.First.Value.Value > _duplicateWindow)
                {
                    _recent.RemoveFirst();
                }

                // The match is ordinal, and a hit does not refresh the timestamp. A message first
                // seen at t=0 and repeated at t=2 is suppressed, but at t=4 the old entry has been
                // pruned, so it shows again.
                for (var node = _recent.First; node != null; node = node.Next)
                {
                    if (node.Value.Key == content)
                    {
                        return true;
                    }
                }

                _recent.AddLast(new KeyValuePair<string, DateTime>(content, now));
                // Beyond sixteen entries the oldest is dropped, even if it is still inside the
                // window.
                if (_recent.Count > _recentCapacity)
                {
                    _recent.RemoveFirst();
                }

                return false;
            }
        }
    }
}
