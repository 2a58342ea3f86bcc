using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;

namespace Soltenor.Core.Statistics
{
    /// <summary>
    /// Usage statistics are not sent: no statistics server is configured for this build.
    /// </summary>
    [Export(typeof(IStatisticService))]
    internal class StatisticService : IStatisticService
    {
        public void SendStartUsageStats(ISettingsContainer container)
        {
        }

        public void SendFinishUsageStats()
        {
        }
    }
}
