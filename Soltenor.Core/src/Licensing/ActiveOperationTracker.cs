/*
 * Keeps a thread-safe flag that is set when a start-checking message arrives and cleared when an
 * end-checking message arrives, so other code can ask whether a check is in progress.
 */
using System.ComponentModel.Composition;
using System.Threading;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;

namespace Soltenor.Core.Licensing
{
    /// <summary>
    /// Tracks the active check lifecycle via report start/end events.
    /// </summary>
    [Export(typeof(IActiveOperationTracker))]
    internal class ActiveOperationTracker : IActiveOperationTracker
    {
        private int _running;

        [ImportingConstructor]
        public ActiveOperationTracker(IEventBus eventBus)
        {
            eventBus.Subscribe<StartCheckingMessage>(this, m => Interlocked.Exchange(ref _running, 1));
            eventBus.Subscribe<EndCheckingMessage>(this, m => Interlocked.Exchange(ref _running, 0));
        }

        /// <summary>
        /// CompareExchange with equal arguments is an atomic read that never changes the value.
        /// </summary>
        public bool IsCheckRunning => Interlocked.CompareExchange(ref _running, 0, 0) == 1;
    }
}
