/*
 * Lets callers fire an EventHandler, EventHandler<T>, CancelEventHandler, Action or Action<T> in
 * one call; the sender defaults to null.
 */
using System;

namespace Soltenor.Utilities.Extensions
{
    /// <summary>
    /// Raises an event only when it has handlers.
    /// </summary>
    public static class EventExtensions
    {
        public static void Raise(this EventHandler handler, object sender = null)
        {
            // The delegate arrives as a parameter copy, so ?. tests and invokes the same instance,
            // and a handler-less event does nothing.
            handler?.Invoke(sender, EventArgs.Empty);
        }

        public static void Raise<T>(this EventHandler<T> handler, T args, object sender = null)
        {
            handler?.Invoke(sender, args);
        }

        public static void Raise(this global::System.ComponentModel.CancelEventHandler handler, object sender = null)
        {
            // A new CancelEventArgs is made for each call and not returned to the caller.
            handler?.Invoke(sender, new global::System.ComponentModel.CancelEventArgs());
        }

        public static void Raise(this Action handler)
        {
            handler?.Invoke();
        }

        public static void Raise<T>(this Action<T> handler, T arg)
        {
            handler?.Invoke(arg);
        }
    }
}
