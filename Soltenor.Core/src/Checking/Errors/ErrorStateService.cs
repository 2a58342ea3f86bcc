/*
 * Keeps error ignore flags and comments in memory, grouped per file and keyed within a file by a
 * hash that the md5 crypto service computes from the ErrorState. Load registers a file's stored
 * dictionary and Unload clears every file. GetInfo(file) returns only entries that are ignored or
 * carry a non-blank comment. The two ChangeState overloads create the file and entry on demand,
 * then update the flag or comment. They publish a ProjectChangedMessage with SettingsAffected
 * false only when something changed. Every dictionary access happens under one lock.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Utilities.Cryptography;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Checking.Errors
{
    [Export(typeof(IErrorStateService))]
    internal class ErrorStateService : IErrorStateService
    {
        private readonly Dictionary<string, Dictionary<ulong, ErrorStateInfo>> _states;
        private readonly object _lock = new object();

        private readonly IMD5CryptoService _md5CryptoService;
        private readonly IEventBus _eventBus;

        [ImportingConstructor]
        public ErrorStateService(ISystemUtils systemUtils, IMD5CryptoService md5CryptoService, IEventBus eventBus)
        {
            _md5CryptoService = md5CryptoService;
            _eventBus = eventBus;
            _states = new Dictionary<string, Dictionary<ulong, ErrorStateInfo>>();
        }

        public void Load(string file, Dictionary<ulong, ErrorStateInfo> states)
        {
            lock (_lock)
            {
                // Dictionary.Add throws ArgumentException when the file is already loaded, so
                // Unload must precede loading it again. The dictionary is stored as given, so
                // later changes also appear in the caller's instance.
                _states.Add(file, states);
            }
        }

        public void Unload()
        {
            lock (_lock)
            {
                _states.Clear();
            }
        }

        public Dictionary<ulong, ErrorStateInfo> GetInfo(string file)
        {
            lock (_lock)
            {
                // Returns a new dictionary that shares the stored ErrorStateInfo objects. Entries
                // neither ignored nor commented, e.g. a flag set back to false with no comment,
                // are left out. An unknown file gives an empty dictionary.
                return _states.ContainsKey(file) ? _states[file].Where(s => s.Value.IsIgnored || !string.IsNullOrWhiteSpace(s.Value.Comment))
                    .ToDictionary(x => x.Key, x => x.Value) : new Dictionary<ulong, ErrorStateInfo>();
            }
        }

        public void ChangeState(ErrorState state, bool isIgnored)
        {
            if (state == null || string.IsNullOrEmpty(state.File))
            {
                return;
            }

            // The hash is computed outside the lock, and any exception from it propagates to the
            // caller.
            var hashCode = _md5CryptoService.GetHashCode(state);
            var changed = false;

            lock (_lock)
            {
                if (!_states.ContainsKey(state.File))
                {
                    _states.Add(state.File, new Dictionary<ulong, ErrorStateInfo>());
                }

                var fileData = _states[state.File];
                if (!fileData.ContainsKey(hashCode))
                {
                    // A new entry counts as a change even when isIgnored is false, so the first
                    // write of any state publishes a message.
                    fileData.Add(hashCode, new ErrorStateInfo(isIgnored, null));
                    changed = true;
                }

                if (fileData[hashCode].IsIgnored != isIgnored)
                {
                    fileData[hashCode].IsIgnored = isIgnored;
                    changed = true;
                }
            }

            if (changed)
            {
                // Published after leaving the lock, so subscribers never run while it is held.
                _eventBus.Publish(new ProjectChangedMessage() { SettingsAffected = false });
            }
        }

        public void ChangeState(ErrorState state, string comment)
        {
            if (state == null || string.IsNullOrEmpty(state.File))
            {
                return;
            }

            var hashCode = _md5CryptoService.GetHashCode(state);
            var changed = false;

            lock (_lock)
            {
                if (!_states.ContainsKey(state.File))
                {
                    _states.Add(state.File, new Dictionary<ulong, ErrorStateInfo>());
                }

                var fileData = _states[state.File];
                if (!fileData.ContainsKey(hashCode))
                {
                    // A new entry starts as not ignored and holds the given comment, so the
                    // comparison below finds no further difference.
                    fileData.Add(hashCode, new ErrorStateInfo(false, comment));
                    changed = true;
                }

                if (fileData[hashCode].Comment != comment)
                {
                    fileData[hashCode].Comment = comment;
                    changed = true;
                }
            }

            if (changed)
            {
                _eventBus.Publish(new ProjectChangedMessage() { SettingsAffected = false });
            }
        }

        public ErrorStateInfo GetInfo(ErrorState state)
        {
            if (state == null || string.IsNullOrEmpty(state.File))
            {
                return null;
            }

            ulong hashCode;
            try
            {
                // A hashing failure is treated as no stored state, so ApplyState leaves the error
                // not ignored and without a comment.
                hashCode = _md5CryptoService.GetHashCode(state);
            }
            catch
            {
                return null;
            }

            lock (_lock)
            {
                if (!_states.TryGetValue(state.File, out var fileState))
                {
                    return null;
                }

                // Returns the stored object itself, so changes made to it alter the service's
                // data.
                return fileState.TryGetValue(hashCode, out var errorStateInfo) ? errorStateInfo : null;
            }
        }
    }
}
