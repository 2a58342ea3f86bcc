/*
 * Thin extension wrappers that map publish and subscribe naming onto the toolkit messenger's Send,
 * Register and Unregister calls. Handlers receive only the message, not the recipient.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace Soltenor.Core.Messaging
{
    public static class EventBusExtensions
    {
        public static void Publish<T>(this IMessenger messenger, T message)
            where T : class
            => messenger.Send(message);

        public static void Subscribe<T>(this IMessenger messenger, object recipient, Action<T> handler)
            where T : class
            => messenger.Register<T>(recipient, (r, m) => handler(m));

        public static void SubscribeOnUIThread<T>(this IMessenger messenger, object recipient, Action<T> handler)
            where T : class
            => messenger.Register<T>(recipient, (r, m) =>
            {
                // Called from another thread, the handler runs synchronously on the WPF dispatcher
                // and blocks the sender until it finishes; with no application, or already on the
                // UI thread, it runs inline.
                var disp = System.Windows.Application.Current?.Dispatcher;
                if (disp != null && !disp.CheckAccess())
                    disp.Invoke(() => handler(m));
                else
                    handler(m);
            });

        public static void Unsubscribe<T>(this IMessenger messenger, object recipient)
            where T : class
            => messenger.Unregister<T>(recipient);

        public static void UnsubscribeAll(this IMessenger messenger, object recipient)
            => messenger.UnregisterAll(recipient);
    }
}
