/*
 * Declares the contract for a keyed notification list that callers can only read. Entries are
 * added through Notify, optionally with a url, and removed one item at a time or by the key given
 * to Notify.
 */
using System.Collections.ObjectModel;
using Soltenor.Presentation.UI.Notifications;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
  public interface INotificationService
  {
    ReadOnlyObservableCollection<NotificationItem> Notifications { get; }
    void Notify(string key, NotificationSeverity severity, string message);
    void Notify(string key, NotificationSeverity severity, string message, string url);
    void Dismiss(NotificationItem item);
    void Clear(string key);
  }
}
