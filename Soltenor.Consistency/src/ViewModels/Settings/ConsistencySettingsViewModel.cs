/*
 * View model for the consistency settings tab. It passes the settings service and event bus to
 * BaseSettingsViewModel, and itself supplies only the header text from the Consistency resources
 * and the Inconsistency section of the app settings as its Settings.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Messaging;

namespace Soltenor.Consistency.ViewModels.Settings
{
    /// <summary>
    /// The consistency settings tab: the two checks and the filters of each.
    /// </summary>
    [Export]
    public class ConsistencySettingsViewModel : BaseSettingsViewModel
    {
        [ImportingConstructor]
        public ConsistencySettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus) : base(settingsService, eventBus)
        {
        }

        public override string HeaderInfo => Core.Resources.Consistency.ConsistencyMainWindowHeader;

        public override BaseSettings Settings => _settingsService.Settings.Inconsistency;
    }
}
