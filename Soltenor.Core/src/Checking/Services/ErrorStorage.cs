/*
 * Holds check errors in one observable collection per error type and changes them under SyncLock.
 * Get creates a type's collection on first use and Reset swaps in a new one. Update narrows
 * Replace to the errors of one unit. Replace brackets its changes with begin and end messages on
 * the event bus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Checking.Services
{
    [Export(typeof(IErrorStorage))]
    internal class ErrorStorage : IErrorStorage
    {
        /// <summary>
        /// Each value is the ObservableCollection&lt;T&gt; stored under the key typeof(T), so the
        /// cast in Get holds.
        /// </summary>
        private readonly Dictionary<Type, IList> _errors = new Dictionary<Type, IList>();
        private readonly IEventBus _eventBus;

        [ImportingConstructor]
        public ErrorStorage(IEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        public object SyncLock { get; } = new object();

        public ObservableCollection<T> Get<T>() where T : CheckError
        {
            lock (SyncLock)
            {
                if (!_errors.TryGetValue(typeof(T), out var list))
                {
                    _errors[typeof(T)] = list = new ObservableCollection<T>();
                }

                return (ObservableCollection<T>)list;
            }
        }

        public void Reset<T>(List<T> errors) where T : CheckError
        {
            lock (SyncLock)
            {
                // Replaces the collection instance, so anyone still holding the one Get returned
                // earlier keeps the old contents.
                _errors[typeof(T)] = new ObservableCollection<T>(errors);
            }
        }

        public void Update<T>(ITranslationUnit tu, List<T> errors) where T : CheckError
        {
            Replace(Get<T>().Where(e => Equals(e.Tu, tu)).ToList(), errors);
        }

        public void Replace<T>(List<T> remove, List<T> add) where T : CheckError
        {
            var type = typeof(T).FullName;
            _eventBus.Publish(new BeginUpdatingErrorStorageMessage { ErrorType = type });
            lock (SyncLock)
            {
                var stored = Get<T>();
                // Errors that are also in add stay in place. Example: stored {a, b}, remove {a, b}
                // and add {b, c} leave {b, c}, with a removal message for a only.
                foreach (var error in remove.Where(e => !add.Contains(e)))
                {
                    _eventBus.Publish(new BeforeRemovingErrorMessage { Error = error, ErrorType = type });
                    stored.Remove(error);
                }

                // Contains uses Equals, so an error already stored is not added twice.
                foreach (var error in add.Where(e => !stored.Contains(e)))
                {
                    stored.Add(error);
                }
            }

            _eventBus.Publish(new EndUpdatingErrorStorageMessage { ErrorType = type });
        }

        public IEnumerable<CheckError> GetForTQA()
        {
            lock (SyncLock)
            {
                // The result is copied into a list inside the lock, so callers can enumerate it
                // after the lock is released.
                return _errors.Values.SelectMany(l => l.Cast<CheckError>()).Where(e => !e.IsProtected).ToList();
            }
        }
    }
}
