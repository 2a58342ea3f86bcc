/*
 * Holds one immutable notification for display, with commands to dismiss it and to open its link.
 * The long constructor keeps the address only when WebLink.IsHttp accepts it, so HasUrl is false
 * for null, blank, relative or non-http(s) input. WebLink.TryOpen checks the address again before
 * starting a process, and it logs any failure to start rather than rethrowing it.
 */
using System;
using System.Windows.Input;
using Soltenor.Core.Prism.Commands;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.UI.Notifications
{
    public class NotificationItem
    {
        public NotificationItem(string key, NotificationSeverity severity, string message, Action<NotificationItem> dismiss)
            : this(key, severity, message, dismiss, null)
        {
        }

        public NotificationItem(string key, NotificationSeverity severity, string message, Action<NotificationItem> dismiss, string url)
        {
            Key = key;
            Severity = severity;
            Message = message;
            Url = WebLink.IsHttp(url) ? url : null;
            // The callback receives this item, so the owner can tell which notification to remove;
            // a null callback makes the command do nothing.
            DismissCommand = new RelayCommand(() => dismiss?.Invoke(this));
            // When Url is null, TryOpen returns at its IsHttp check, so the command does nothing.
            OpenLinkCommand = new RelayCommand(() => WebLink.TryOpen(Url));
        }

        public string Key { get; }

        public NotificationSeverity Severity { get; }

        public string Message { get; }

        public string Url { get; }

        public bool HasUrl => Url != null;

        public ICommand DismissCommand { get; }

        public ICommand OpenLinkCommand { get; }
    }

    /// <summary>
    /// Opens a web link in the user's default browser; only http(s) addresses are opened.
    /// </summary>
    public static class WebLink
    {
        public static bool IsHttp(string url)
        {
            Uri uri;
            // UriKind.Absolute rejects relative text such as "docs/a.html" before the scheme test,
            // and "mailto:x" parses but fails the scheme test.
            return !string.IsNullOrWhiteSpace(url) &&
                   Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static void TryOpen(string url)
        {
            if (!IsHttp(url)) return;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so running the command never passes a
                // failure back to the caller.
                CrashFileLogger.Log(e, nameof(WebLink) + "." + nameof(TryOpen));
            }
        }
    }
}
