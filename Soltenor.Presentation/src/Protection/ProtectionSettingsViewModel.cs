using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.Resources;

namespace Soltenor.Presentation.Protection
{
    /// <summary>
    /// Settings tab for translation unit protection: whether protected segments may be edited,
    /// fixed and checked, and the file filters (FileFilterSettings) that mark segments as protected.
    /// </summary>
    [Export]
    public class ProtectionSettingsViewModel : BaseSettingsViewModel
    {
        [ImportingConstructor]
        public ProtectionSettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus) : base(settingsService, eventBus)
        {
        }

        public override string HeaderInfo => Main.TuProtectionTabHeader;

        public override BaseSettings Settings => _settingsService.Settings.Protection;
    }
}
