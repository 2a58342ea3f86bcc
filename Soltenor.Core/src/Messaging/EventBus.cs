/*
 * Implements the event bus by forwarding every call to one messenger. This is the shared
 * weak-reference messenger unless another one is passed in.
 */
using System;
using System.ComponentModel.Composition;
using CommunityToolkit.Mvvm.Messaging;

namespace Soltenor.Core.Messaging
{
    /// <summary>
    /// The event bus over the shared weak-reference messenger (the one view models use).
    /// </summary>
    [Export(typeof(IEventBus))]
    public class EventBus : IEventBus
    {
        private readonly IMessenger _messenger;

        /// <summary>
        /// Uses WeakReferenceMessenger.Default, so messages flow between this bus and anything else
        /// registered on that shared instance.
        /// </summary>
        public EventBus() : this(WeakReferenceMessenger.Default)
        {
        }

        /// <summary>
        /// Lets a different messenger be supplied, which keeps its messages apart from the shared
        /// one.
        /// </summary>
        public EventBus(IMessenger messenger)
        {
            _messenger = messenger;
        }

        public void Publish<T>(T message) where T : class => _messenger.Publish(message);

        public void Subscribe<T>(object recipient, Action<T> handler) where T : class => _messenger.Subscribe(recipient, handler);

        public void SubscribeOnUIThread<T>(object recipient, Action<T> handler) where T : class => _messenger.SubscribeOnUIThread(recipient, handler);

        public void Unsubscribe<T>(object recipient) where T : class => _messenger.Unsubscribe<T>(recipient);

        public void UnsubscribeAll(object recipient) => _messenger.UnsubscribeAll(recipient);
    }
}
