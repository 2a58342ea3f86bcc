using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messaging;
using Soltenor.Core.Services;
using Soltenor.Formal.ViewModels.Settings.Detectors;
using Soltenor.Formal.ViewModels.Settings.Panels.LetterCase;
using Soltenor.Formal.ViewModels.Settings.Panels.Untranslatables;

namespace Soltenor.Formal.ViewModels.Settings
{
    /// <summary>
    /// The formal checks settings tab: the Formal settings section, and the two detectors that
    /// offer untranslatables and special letter cases found in the loaded files.
    /// </summary>
    [Export]
    public class CommonSettingsViewModel : BaseSettingsViewModel
    {
        [ImportingConstructor]
        public CommonSettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus, IBlFileService blFileService, ITokenizationService tokenizationService)
            : base(settingsService, eventBus)
        {
            UntranslatablesDetection = new DetectionViewModel(blFileService,
                () => new UntranslatablesDetector(Formal.Untranslatables, tokenizationService), () => Formal.Untranslatables.UntranslatablesList);
            LetterCaseDetection = new DetectionViewModel(blFileService,
                () => new LetterCaseDetector(Formal.LetterCase), () => Formal.LetterCase.SpecialLetterCaseList);
        }

        public override string HeaderInfo => Core.Resources.Common.CommonSettingsTabHeader;

        /// <summary>
        /// Read on every access, so it follows whichever profile the service holds.
        /// </summary>
        public override BaseSettings Settings => _settingsService.Settings.Formal;

        public FormalSettings Formal => _settingsService.Settings.Formal;

        public DetectionViewModel UntranslatablesDetection { get; }

        public DetectionViewModel LetterCaseDetection { get; }

        protected override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            OnPropertyChanged(nameof(Formal));
        }
    }
}
