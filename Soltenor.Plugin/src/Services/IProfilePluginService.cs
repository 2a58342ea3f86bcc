/*
 * Keeps a list of recent profiles that callers can read, update and subscribe to through an update
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Soltenor.Plugin.Services
{
    public interface IProfilePluginService
    {
        IEnumerable<string> GetRecentProfiles();

        void UpdateRecentProfile(string profile);

        event EventHandler RecentProfileUpdated;
    }
}
