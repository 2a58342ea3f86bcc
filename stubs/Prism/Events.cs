// Stand-in for Prism 4's event aggregator (Microsoft.Practices.Prism.Events): one event per type,
// handlers held strongly, UIThread handlers posted to the context the aggregator was made on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public class SubscriptionToken { }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e))
                    _events[typeof(TEventType)] = e = new TEventType { SynchronizationContext = _uiContext };
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Action<object>>> _subscriptions = new List<KeyValuePair<SubscriptionToken, Action<object>>>();

        /// <summary>The UI context UIThread subscriptions post to; without one they run on the publisher's thread.</summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Action<object> handler)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions) _subscriptions.Add(new KeyValuePair<SubscriptionToken, Action<object>>(token, handler));
            return token;
        }

        protected void InternalPublish(object payload)
        {
            Action<object>[] handlers;
            lock (_subscriptions) handlers = _subscriptions.Select(s => s.Value).ToArray();
            foreach (var handler in handlers) handler(payload);
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Key == token);
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions) return _subscriptions.Any(s => s.Key == token);
        }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        /// <summary>
        /// Handlers are kept by strong reference, whereas Prism by default refers to the subscriber
        /// weakly. Here a subscriber that never unsubscribes stays alive and keeps receiving every
        /// publish.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var context = SynchronizationContext ?? SynchronizationContext.Current;
            Action<object> handler;
            if (threadOption == ThreadOption.BackgroundThread)
                handler = p => ThreadPool.QueueUserWorkItem(_ => action((TPayload)p));
            else if (threadOption == ThreadOption.UIThread && context != null)
                handler = p => context.Post(_ => action((TPayload)p), null);
            else
                handler = p => action((TPayload)p);
            return InternalSubscribe(handler);
        }

        public virtual void Publish(TPayload payload) => InternalPublish(payload);
    }
}
