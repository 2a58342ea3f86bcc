/*
 * Signals a backed-out choice; BaseAction.Execute catches it and ends quietly.
 */
using System;

namespace Soltenor.Plugin.Exceptions
{
    public class ActionCanceledException : Exception
    {
        public ActionCanceledException()
        {
        }
    }
}
