using System.Threading;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks.TaskProgress.Messages;

namespace Soltenor.Core.Tasks.TaskProgress
{
    /// <summary>
    /// Counts reported steps out of a known total and publishes each step as a progress message.
    /// </summary>
    public class EventBusProgress : IProgress
    {
        private readonly IEventBus _eventBus;
        private readonly int _total;
        private readonly string _text;
        private int _current;

        public EventBusProgress(IEventBus eventBus, int total, string text)
        {
            _eventBus = eventBus;
            _total = total;
            _text = text;
        }

        public void Report()
        {
            var current = Interlocked.Increment(ref _current);
            _eventBus.Publish(new ProgressMessage { Total = _total, Current = current, ProgressText = _text });
        }
    }
}
