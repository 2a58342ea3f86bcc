/*
 * Exposes the spelling section of the app settings to the shared settings view model base, which
 * MEF builds with the settings service and event bus.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Messaging;

namespace Soltenor.Spelling.ViewModels.Settings
{
    [Export]
    public class SpellingSettingsViewModel : BaseSettingsViewModel
    {
        [ImportingConstructor]
        public SpellingSettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus) : base(settingsService, eventBus)
        {
        }

        public override string HeaderInfo => Core.Resources.Spelling.SpellingSettings;

        /// <summary>
        /// Read through the service on each access, so a replaced Spelling object is picked up.
        /// </summary>
        public override BaseSettings Settings => _settingsService.Settings.Spelling;
    }
}
