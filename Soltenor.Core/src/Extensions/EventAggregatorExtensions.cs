/*
 * Sends publish, subscribe and unsubscribe calls for any payload type T to the Prism
 * CompositePresentationEvent<T>, so all callers using the same T share one event without declaring
 * their own event class.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Soltenor.Core.Extensions
{
    public static class EventAggregatorExtensions
    {
        public static void Publish<T>(this IEventAggregator aggregator, T payload)
        {
            GetCompositeEvent<T>(aggregator).Publish(payload);
        }

        public static SubscriptionToken Subscribe<T>(this IEventAggregator aggregator, Action<T> action,
            ThreadOption threadOption = ThreadOption.PublisherThread, SubscriptionToken token = null)
        {
            var compositeEvent = GetCompositeEvent<T>(aggregator);
            // If a registered token is passed back, it is returned unchanged and the action is not
            // subscribed again. A null or unknown token leads to a new subscription.
            if (token != null && compositeEvent.Contains(token))
            {
                return token;
            }

            return compositeEvent.Subscribe(action, threadOption);
        }

        public static void Unsubscribe<T>(this IEventAggregator aggregator, SubscriptionToken token)
        {
            var compositeEvent = GetCompositeEvent<T>(aggregator);
            // The Contains check means unknown or already removed tokens are skipped.
            if (compositeEvent.Contains(token))
            {
                compositeEvent.Unsubscribe(token);
            }
        }

        public static CompositePresentationEvent<T> GetCompositeEvent<T>(this IEventAggregator aggregator)
        {
            return aggregator.GetEvent<CompositePresentationEvent<T>>();
        }
    }
}
