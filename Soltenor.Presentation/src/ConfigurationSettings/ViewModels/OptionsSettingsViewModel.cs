/*
 * Binds the options page's settings by passing each property straight through to three injected
 * stores: IOptionsSettings, ICommonSettings and the common section of IConfigSettings. Setters
 * skip writes that would not change the stored value and then raise PropertyChanged. Setters that
 * change how segments are drawn also raise SettingsChanged: hidden formatting, font, wrapping,
 * symbol colour and report theme, and tag mode changes do the same. Comment visibility raises
 * ShowCommentsChanged instead. The constructor fills the fixed choice lists, picks a default
 * segment font when none is stored, and clears the first-launch flag once a StartCheckingMessage
 * arrives. Language and rendering changes are only stored, and they set flags for a notice.
 */
using Soltenor.Presentation.ConfigurationSettings.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using JetBrains.Annotations;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Options;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.ConfigurationSettings.ViewModels
{
    /// <summary>
    /// The two exports let the class be imported under its own type or under the
    /// ISegmentViewSettings contract.
    /// </summary>
    [Export]
    [Export(typeof(ISegmentViewSettings))]
    public class OptionsSettingsViewModel : ViewModelBase, ISegmentViewSettings
    {
        /// <summary>
        /// _settings holds the options-page values (backup, autosave, language, colour, report,
        /// rendering), _commonSettings holds segment display values, and _config is used only for
        /// the first-launch flag.
        /// </summary>
        private readonly IOptionsSettings _settings;
        private readonly ICommonSettings _commonSettings;
        private readonly IConfigSettings _config;

        [ImportingConstructor]
        public OptionsSettingsViewModel(IOptionsSettings settings, ICommonSettings commonSettings,
            IConfigSettings config, IEventBus eventBus, TagModeViewModel tagViewModel)
        {
            _settings = settings;
            _commonSettings = commonSettings;
            _config = config;
            TagModes = tagViewModel;

            // Any property change on the tag mode view model, whatever its name, is forwarded as
            // SettingsChanged, so tag mode switches reach the same listeners as other display
            // changes. The handler is never detached.
            TagModes.PropertyChanged += (o, e) =>
            {
                SettingsChanged.Raise();
            };

            AutoSaveIntervals = CreateIntervals().AsObservable();

            // Each StartCheckingMessage writes IsFirstLaunch as false. Repeated messages write the
            // same value again and raise PropertyChanged each time, because the IsFirstStart
            // setter has no equality check.
            eventBus.Subscribe<StartCheckingMessage>(this, m =>
            {
                IsFirstStart = false;
            });

            UiLanguages = CreateUiLanguages().AsObservable();

            HiddenSymbolsColors = CreateColors().AsObservable();

            ReportThemes = CreateReportThemes().AsObservable();

            // Font family/size settings - initialize font family to default if needed
            FontFamilies = CreateFontFamilies().AsObservable();
            // The offered sizes are fixed. A stored size outside this list is still returned
            // unchanged by SegmentFontSize.
            FontSizes = new ObservableCollection<double> { 12, 14, 16, 18 };

            // Only a null or empty stored family is replaced. FontFamilies must already be filled,
            // because the default is chosen from it. The value is written straight to
            // ICommonSettings rather than through the setter, so no SettingsChanged is raised
            // during construction.
            if (string.IsNullOrEmpty(_commonSettings.SegmentFontFamily))
            {
                var defaultFont = ResolveDefaultFontFamily(FontFamilies);
                _commonSettings.SegmentFontFamily = defaultFont;
                OnPropertyChanged(nameof(SegmentFontFamily));
            }
        }

        /// <summary>
        /// SettingsChanged is raised for changes that alter segment rendering. Persisted options
        /// such as backup, autosave or language do not raise it.
        /// </summary>
        public event EventHandler SettingsChanged;
        public event EventHandler ShowCommentsChanged;

        public TagModeViewModel TagModes { get; private set; }

        /// <summary>
        /// Reads the mode held by TagModes. Changes to it reach listeners only through the TagModes
        /// handler set up in the constructor.
        /// </summary>
        public TagMode TagMode
        {
            get
            {
                return TagModes.CurrentTagMode;
            }
        }

        /// <summary>
        /// The bound name differs from the stored one: this property reads and writes ShowSpaces.
        /// </summary>
        public bool ShowHiddenFormatting
        {
            get
            {
                return _commonSettings.ShowSpaces;
            }
            set
            {
                if (_commonSettings.ShowSpaces != value)
                {
                    _commonSettings.ShowSpaces = value;
                    OnPropertyChanged(nameof(ShowHiddenFormatting));
                    SettingsChanged.Raise();
                }
            }
        }

        /// <summary>
        /// Raises ShowCommentsChanged rather than SettingsChanged, so SettingsChanged subscribers
        /// are not told about comment visibility.
        /// </summary>
        public bool ShowComments
        {
            get
            {
                return _commonSettings.ShowComments;
            }
            set
            {
                if (_commonSettings.ShowComments != value)
                {
                    _commonSettings.ShowComments = value;
                    OnPropertyChanged(nameof(ShowComments));
                    ShowCommentsChanged.Raise();
                }
            }
        }

        public string SegmentFontFamily
        {
            get
            {
                return _commonSettings.SegmentFontFamily;
            }
            set
            {
                if (_commonSettings.SegmentFontFamily != value)
                {
                    _commonSettings.SegmentFontFamily = value;
                    OnPropertyChanged(nameof(SegmentFontFamily));
                    SettingsChanged.Raise();
                }
            }
        }

        public double SegmentFontSize
        {
            get
            {
                return _commonSettings.SegmentFontSize;
            }
            set
            {
                // Compares with a 0.01 tolerance instead of exact equality. Setting 14.005 when 14
                // is stored is ignored, while going from 14 to 16 is written and announced.
                if (Math.Abs(_commonSettings.SegmentFontSize - value) > 0.01)
                {
                    _commonSettings.SegmentFontSize = value;
                    OnPropertyChanged(nameof(SegmentFontSize));
                    SettingsChanged.Raise();
                }
            }
        }

        public bool WrapText
        {
            get
            {
                return _commonSettings.WrapText;
            }
            set
            {
                if (_commonSettings.WrapText != value)
                {
                    _commonSettings.WrapText = value;
                    OnPropertyChanged(nameof(WrapText));
                    SettingsChanged.Raise();
                }
            }
        }

        /// <summary>
        /// The backup, TMX name, autosave, report-opening and mapping-dialog properties only
        /// persist the value and notify bindings; none of them raises SettingsChanged.
        /// </summary>
        public bool IsBackupEnabled
        {
            get
            {
                return _settings.IsBackupEnabled;
            }
            set
            {
                if (_settings.IsBackupEnabled != value)
                {
                    _settings.IsBackupEnabled = value;
                    OnPropertyChanged(nameof(IsBackupEnabled));
                }
            }
        }

        public int BackupCopiesCount
        {
            get
            {
                return _settings.BackupCopiesCount;
            }
            set
            {
                if (_settings.BackupCopiesCount != value)
                {
                    _settings.BackupCopiesCount = value;
                    OnPropertyChanged(nameof(BackupCopiesCount));
                }
            }
        }

        public string TmxEditingName
{
            get
            {
                return _settings.TmxEditingName;
            }
            set
            {
                if (_settings.TmxEditingName != value)
                {
                    _settings.TmxEditingName = value;
                    // The notification name here is a literal string and has to be kept equal to
                    // the property name if the property is renamed.
                    OnPropertyChanged("TmxEditingName");
                }
            }
        }

        public bool AutoSaveEnabled
        {
            get
            {
                return _settings.AutoSaveEnabled;
            }
            set
            {
                if (_settings.AutoSaveEnabled != value)
                {
                    _settings.AutoSaveEnabled = value;
                    OnPropertyChanged(nameof(AutoSaveEnabled));
                }
            }
        }

        /// <summary>
        /// Holds the key of an AutoSaveIntervals entry, so a value picked from that list is 5, 10,
        /// 30 or 60, matching the minute and hour labels.
        /// </summary>
        public int AutoSaveTimeInterval
        {
            get
            {
                return _settings.AutoSaveTimeInterval;
            }
            set
            {
                if (_settings.AutoSaveTimeInterval != value)
                {
                    _settings.AutoSaveTimeInterval = value;
                    OnPropertyChanged(nameof(AutoSaveTimeInterval));
                }
            }
        }

        /// <summary>
        /// There is no equality check, so every set writes IsFirstLaunch and raises PropertyChanged
        /// even when the value is unchanged.
        /// </summary>
        public bool IsFirstStart
        {
            get
            {
                return _config.Common.IsFirstLaunch;
            }
            set
            {
                _config.Common.IsFirstLaunch = value;
                OnPropertyChanged("IsFirstStart");
            }
        }

        /// <summary>
        /// Each key is the number stored in AutoSaveTimeInterval, and each value is its localized
        /// label.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> AutoSaveIntervals { get; private set; }

        /// <summary>
        /// Each key is the language code stored in UiLanguage by SelectedLanguage, and each value
        /// is its localized display name.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> UiLanguages { get; private set; }

        public string SelectedLanguage
        {
            get
            {
                return _settings.UiLanguage;
            }
            set
            {
                if (value == _settings.UiLanguage)
                {
                    return;
                }

                _settings.UiLanguage = value;
                // The new language is only stored. The notice flag is set to true, and this class
                // never sets it back to false.
                ShowApplyUiLanguagesMessage = true;

                OnPropertyChanged(nameof(SelectedLanguage));
            }
        }

        /// <summary>
        /// Each key is the numeric code that SelectedColor writes to HiddenSymbolsColorCode.
        /// </summary>
        public ObservableCollection<KeyValuePair<uint, string>> HiddenSymbolsColors { get; private set; }

        public Color HiddenSymbolsColor
        {
            get
            {
                return _settings.HiddenSymbolsColor;
            }
        }

        public uint SelectedColor
        {
            get
            {
                return _settings.HiddenSymbolsColorCode;
            }
            set
            {
                if (_settings.HiddenSymbolsColorCode == value)
                {
                    return;
                }

                _settings.HiddenSymbolsColorCode = value;

                OnPropertyChanged(nameof(SelectedColor));
                SettingsChanged.Raise();
            }
        }

        /// <summary>
        /// Backing field for the language notice flag. It is changed only through SetProperty or by
        /// SelectedLanguage.
        /// </summary>
        private bool _showApplyUiLanguagesMessage;

        public bool ShowApplyUiLanguagesMessage
        {
            get
            {
                return _showApplyUiLanguagesMessage;
            }
            set
            {
                SetProperty(ref _showApplyUiLanguagesMessage, value);
            }
        }

        public ObservableCollection<string> FontFamilies { get; private set; }

        public ObservableCollection<double> FontSizes { get; private set; }

        /// <summary>
        /// Each key and its display text are identical, and the key is what SelectedReportTheme
        /// stores as ReportTheme.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ReportThemes { get; private set; }

        public string SelectedReportTheme
        {
            get => _settings.ReportTheme;
            set
            {
                if (value == _settings.ReportTheme) return;
                _settings.ReportTheme = value;
                OnPropertyChanged("SelectedReportTheme");
                SettingsChanged.Raise();
            }
        }

        public bool OpenReportAfterExport
        {
            get => _settings.OpenReportAfterExport;
            set
            {
                if (value != _settings.OpenReportAfterExport)
                {
                    _settings.OpenReportAfterExport = value;
                    OnPropertyChanged(nameof(OpenReportAfterExport));
                }
            }
        }

        public bool AlwaysShowMappingDialog
        {
            get => _settings.AlwaysShowMappingDialog;
            set
            {
                if (value != _settings.AlwaysShowMappingDialog)
                {
                    _settings.AlwaysShowMappingDialog = value;
                    OnPropertyChanged(nameof(AlwaysShowMappingDialog));
                }
            }
        }

        public bool UseSoftwareRendering
        {
            get => _settings.UseSoftwareRendering;
            set
            {
                if (value == _settings.UseSoftwareRendering)
                    return;

                _settings.UseSoftwareRendering = value;
                // Switching the renderer raises the restart notice flag. As with the language
                // flag, nothing in this class clears it.
                ShowRestartForRenderingMessage = true;
                OnPropertyChanged(nameof(UseSoftwareRendering));
            }
        }

        private bool _showRestartForRenderingMessage;

        public bool ShowRestartForRenderingMessage
        {
            get => _showRestartForRenderingMessage;
            set => SetProperty(ref _showRestartForRenderingMessage, value);
        }

        /// <summary>
        /// The order of the yields is the order of the colour list. Each uint is stored as-is when
        /// selected, paired with a localized name.
        /// </summary>
        private static IEnumerable<KeyValuePair<uint, string>> CreateColors()
        {
            yield return new KeyValuePair<uint, string>(
                0, 
                Soltenor.Presentation.Resources.HiddenFormattingColors.Black
            );

            yield return new KeyValuePair<uint, string>(
                11119017,
                Soltenor.Presentation.Resources.HiddenFormattingColors.DarkGray
            );

            yield return new KeyValuePair<uint, string>(
                0xff0000,
                Soltenor.Presentation.Resources.HiddenFormattingColors.Red
            );
        }

        /// <summary>
        /// The order of the yields sets the order of the language list. Each code is the value
        /// persisted in UiLanguage.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> CreateUiLanguages()
        {
            yield return new KeyValuePair<string, string>(
                "en", 
                Soltenor.Presentation.Resources.UiLanguages.English
            );

            yield return new KeyValuePair<string, string>("pt", Soltenor.Presentation.Resources.UiLanguages.Portuguese);

            yield return new KeyValuePair<string, string>(
                "ru", 
                Soltenor.Presentation.Resources.UiLanguages.Russian
            );

            yield return new KeyValuePair<string, string>(
                "es", 
                Soltenor.Presentation.Resources.UiLanguages.Spanish
            );

            yield return new KeyValuePair<string, string>(
                "zh", 
                Soltenor.Presentation.Resources.UiLanguages.Chinese
            );
        }

        /// <summary>
        /// Interval keys in ascending order, each paired with its localized label.
        /// </summary>
        private static IEnumerable<KeyValuePair<int, string>> CreateIntervals()
        {
            yield return new KeyValuePair<int, string>(
                5,
                Soltenor.Presentation.Resources.Options.FiveMinutesInterval
            );

            yield return new KeyValuePair<int, string>(
                10,
                Soltenor.Presentation.Resources.Options.TenMinutesInterval
            );

            yield return new KeyValuePair<int, string>(
                30,
                Soltenor.Presentation.Resources.Options.ThirtyMinutesInterval
            );

            yield return new KeyValuePair<int, string>(
                60, 
                Soltenor.Presentation.Resources.Options.OneHourInterval
            );
        }

        /// <summary>
        /// Picks in a fixed priority. First comes "Arial Unicode MS" if it is installed, checked
        /// against all system fonts rather than availableFonts. Next come "Segoe UI" and then
        /// "Arial" from availableFonts, then any remaining entry, and finally "Segoe UI" when
        /// availableFonts is empty. Matching ignores case. Example: with only Arial and Calibri
        /// installed, FontFamilies holds both and the result is "Arial".
        /// </summary>
        private static string ResolveDefaultFontFamily(IEnumerable<string> availableFonts)
        {
            var fontSet = new HashSet<string>(availableFonts, StringComparer.OrdinalIgnoreCase);

            var gdiFonts = new HashSet<string>(
                Fonts.SystemFontFamilies.Select(f => f.Source),
                StringComparer.OrdinalIgnoreCase);

            if (gdiFonts.Contains("Arial Unicode MS"))
                return "Arial Unicode MS";

            if (fontSet.Contains("Segoe UI"))
                return "Segoe UI";

            if (fontSet.Contains("Arial"))
                return "Arial";

            return fontSet.FirstOrDefault() ?? "Segoe UI";
        }

        /// <summary>
        /// Keeps only those of the three listed families that are installed, in list order,
        /// matching the family Source without regard to case. When none of them is installed the
        /// list is empty.
        /// </summary>
        private static List<string> CreateFontFamilies()
        {
            var popularFonts = new[] { "Arial", "Segoe UI", "Calibri" };
            var installed = new HashSet<string>(
                Fonts.SystemFontFamilies.Select(f => f.Source),
                StringComparer.OrdinalIgnoreCase);

            return popularFonts.Where(f => installed.Contains(f)).ToList();
        }

        /// <summary>
        /// Two fixed themes, offered in this order.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> CreateReportThemes()
        {
            yield return new KeyValuePair<string, string>("Version 2.x", "Version 2.x");
            yield return new KeyValuePair<string, string>("Version 3.x", "Version 3.x");
        }
    }
}
