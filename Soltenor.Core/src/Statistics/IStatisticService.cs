/*
 * Sends usage statistics at start, taking a settings container, and again at finish.
 */
using Soltenor.Core.AppSettings.Interfaces;

namespace Soltenor.Core.Statistics
{
    public interface IStatisticService
    {
        void SendStartUsageStats(ISettingsContainer container);
        void SendFinishUsageStats();
    }
}
