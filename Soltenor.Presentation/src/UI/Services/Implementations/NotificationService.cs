/*
 * Keeps a list of notifications, exposed read-only for binding, with at most one entry per key:
 * Notify first removes any items that have the same key, then appends the new one. Every change
 * goes through Invoke, which runs it on the UI dispatcher thread when there is one. Each item is
 * handed Dismiss as a callback, so it can remove itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Soltenor.Presentation.UI.Notifications;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Presentation.UI.Services.Implementations
{
    [Export(typeof(INotificationService))]
    internal class NotificationService : INotificationService
    {
        private readonly ObservableCollection<NotificationItem> _notifications = new ObservableCollection<NotificationItem>();
        private readonly ReadOnlyObservableCollection<NotificationItem> _readOnly;

        public NotificationService()
        {
            _readOnly = new ReadOnlyObservableCollection<NotificationItem>(_notifications);
        }

        public ReadOnlyObservableCollection<NotificationItem> Notifications => _readOnly;

        public void Notify(string key, NotificationSeverity severity, string message)
        {
            Notify(key, severity, message, null);
        }

        public void Notify(string key, NotificationSeverity severity, string message, string url)
        {
            Invoke(() =>
            {
                // Removing before adding moves a re-raised key to the end of the list instead of
                // updating it in place.
                RemoveByKey(key);
                _notifications.Add(new NotificationItem(key, severity, message, Dismiss, url));
            });
        }

        public void Dismiss(NotificationItem item)
        {
            if (item == null) return;
            Invoke(() => _notifications.Remove(item));
        }

        public void Clear(string key)
        {
            Invoke(() => RemoveByKey(key));
        }

        private void RemoveByKey(string key)
        {
            // ToList takes a snapshot of the matches first, because removing items while
            // enumerating the live collection would throw.
            foreach (var item in _notifications.Where(n => n.Key == key).ToList())
            {
                _notifications.Remove(item);
            }
        }

        // Marshal onto the UI dispatcher before mutating the ObservableCollection.
        private static void Invoke(System.Action action)
        {
            // With no running Application, the action runs on the calling thread. Otherwise
            // dispatcher.Invoke blocks the caller until the UI thread has run it.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }
            dispatcher.Invoke(action);
        }
    }
}
