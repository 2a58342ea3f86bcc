/*
 * Publishes one start message with the tasks, the criteria's cancellation source and the display
 * options so that a bus subscriber can show them, then awaits all tasks. The single-task overload
 * wraps its task in an array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks.TaskProgress.Messages;
using Soltenor.Core.Tasks.TaskProgress.Service.Interfaces;

namespace Soltenor.Core.Tasks.TaskProgress.Service.Implementations
{
    /// <summary>
    /// Announces the tasks so a progress view can show them, then waits for them; false when they
    /// fail or are cancelled, unless the criteria ask for the exception.
    /// </summary>
    [Export(typeof(IProgressService))]
    internal class ProgressService : IProgressService
    {
        private readonly IEventBus _eventBus;

        [ImportingConstructor]
        public ProgressService(IEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        public Task<bool> RunProgressAsync(Task task, TaskCriteria criteria, ProgressOptions progressOptions)
        {
            return RunProgressAsync(new[] { task }, criteria, progressOptions);
        }

        public async Task<bool> RunProgressAsync(IEnumerable<Task> tasks, TaskCriteria criteria, ProgressOptions progressOptions)
        {
            // Materialised once so that the tasks published and the tasks awaited are the same
            // objects.
            var all = tasks.ToArray();
            _eventBus.Publish(new StartProgressMessage { Tasks = all, CancellationTokenSource = criteria.CancellationTokenSource, ProgressOptions = progressOptions });
            try
            {
                // A fault or a cancellation of any task surfaces here as an exception.
                await Task.WhenAll(all).ConfigureAwait(false);
                return true;
            }
            catch (Exception) when (!criteria.ShouldRethrowExceptions)
            {
                // Reached only when the criteria don't ask to rethrow; otherwise the filter fails
                // and the exception goes to the caller.
                return false;
            }
        }
    }
}
