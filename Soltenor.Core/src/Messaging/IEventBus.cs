using System;

namespace Soltenor.Core.Messaging
{
    /// <summary>
    /// Publish/subscribe of messages by their type; recipients are the subscribing objects.
    /// </summary>
    public interface IEventBus
    {
        void Publish<T>(T message) where T : class;
        void Subscribe<T>(object recipient, Action<T> handler) where T : class;
        void SubscribeOnUIThread<T>(object recipient, Action<T> handler) where T : class;
        void Unsubscribe<T>(object recipient) where T : class;
        void UnsubscribeAll(object recipient);
    }
}
