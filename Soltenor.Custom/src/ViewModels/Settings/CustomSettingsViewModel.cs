/*
 * Backs the settings page for user-defined checks by editing the entry collection held in the
 * shared application settings rather than a private copy. Commands add, delete, bulk-toggle by
 * group, import from a file and export to JSON. Every entry's IsActive change is routed to
 * UpdateGroupHeader, which raises a notification for the RefreshGroupHeader property so the view
 * can recompute group header check states. Import and export each go through a file dialog from
 * the dialog service. Export writes a detached copy of the settings, in which full language lists
 * are collapsed to "ALL".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Custom.Models;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Languages.Interfaces;
using Soltenor.Presentation.Languages.ViewModels;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Serialization;
using VeriCustom = Soltenor.Custom;
using CommonServiceLocator;
using Soltenor.Custom.Services.Interfaces;

namespace Soltenor.Custom.ViewModels.Settings
{
    [Export]
    public class CustomSettingsViewModel : BaseSettingsViewModel
    {
        private readonly ICustomEntryService _customEntryService;
        private readonly IDialogService _dialogService;
        private readonly IProjectLanguageService _projectLanguageService;
        private readonly IMessageService _messageService;
        private readonly IJsonSerializationService _jsonSerializationService;
        private readonly IProjectService _projectService;

        /// <summary>
        /// Sorted list of available languages; AddCheck copies all of its codes into each new
        /// entry, and export compares entry language counts against its size.
        /// </summary>
        private List<LanguageShortViewModel> _languages;
        private CustomCheckEntry _selectedEntry;
        /// <summary>
        /// Bound to a busy indicator; only ImportChecks sets it, and it is cleared in a finally
        /// block.
        /// </summary>
        private bool _isShowProgressRing;

        public ICommand AddCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ImportCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand CheckGroupCommand { get; private set; }

        public override string HeaderInfo => VeriCustom.Resources.SettingsContent.SettingsHeader;

        public override BaseSettings Settings => _settingsService.Settings.Custom;

        /// <summary>
        /// Live collection inside the shared settings, so adding or removing here changes the
        /// settings themselves; the view is told to rebind when OnSettingsChanged runs.
        /// </summary>
        public ObservableCollection<CustomCheckEntry> AllEntries => ((CustomSettings)Settings).Entries.Value;

        public List<LanguageShortViewModel> Languages
        {
            get => _languages;
            set => SetProperty(ref _languages, value);
        }

        public CustomCheckEntry SelectedEntry
        {
            get => _selectedEntry;
            set => SetProperty(ref _selectedEntry, value);
        }

        public bool IsShowProgressRing
        {
            get => _isShowProgressRing;
            set => SetProperty(ref _isShowProgressRing, value);
        }

        /// <summary>
        /// Its value is never changed; only the change notification for it is raised, as a cue for
        /// bindings that depend on it.
        /// </summary>
        public bool RefreshGroupHeader { get; set; }

        [ImportingConstructor]
        public CustomSettingsViewModel(
            IAppSettingsService settingsService,
            IEventBus eventBus,
            ICustomEntryService customEntryService,
            IDialogService dialogService,
            IProjectLanguageService projectLanguageService,
            IMessageService messageService,
            IJsonSerializationService jsonSerializationService,
            IProjectService projectService) : base(settingsService, eventBus)
        {
            _customEntryService = customEntryService;
            _dialogService = dialogService;
            _projectLanguageService = projectLanguageService;
            _messageService = messageService;
            _jsonSerializationService = jsonSerializationService;
            _projectService = projectService;

            // Languages must be filled before any AddCheck runs, since new entries copy their
            // codes from it.
            InitializeLangauges();
            InitializeCommands();

            // Hooks IsActive on the entries already loaded; entries added later are hooked where
            // they are added.
            SubscribeOnActivePropertyChanged();
        }

        private void InitializeLangauges()
        {
            Languages = _projectLanguageService
                .GetAvailableLanguages()
                .OrderBy(l => l.LocalizedName)
                .Select(l => new LanguageShortViewModel()
                {
                    Code = l.Code,
                    LocalizedName = l.LocalizedName
                })
                .ToList();
        }

        private void InitializeCommands()
        {
            AddCommand = new RelayCommand(AddCheck);
            DeleteCommand = new RelayCommand<CustomCheckEntry>(DeleteCheck);
            ImportCommand = new RelayCommand(ImportChecks);
            ExportCommand = new RelayCommand(ExportChecks, CanExportChecks);
            CheckGroupCommand = new RelayCommand<object>(CheckGroup);
        }

        /// <summary>
        /// Expects a two-item tuple of (nullable bool check state, group name); a null state is
        /// treated as false. For example, (true, "Spelling") sets IsActive on every entry whose
        /// Group equals "Spelling", which in turn fires UpdateGroupHeader for each changed entry.
        /// </summary>
        private void CheckGroup(object groupInfo)
        {
            var groupInfoAsTuple = groupInfo as Tuple<object, object>;
            var isChecked = (bool?)groupInfoAsTuple.Item1;
            var groupName = groupInfoAsTuple.Item2 as string;
            var groupEntries = AllEntries.Where(x => x.Group.Value == groupName);
            foreach (var entry in groupEntries)
            {
                entry.IsActive.Value = isChecked ?? false;
            }
        }

        /// <summary>
        /// A new entry starts targeting every available language and becomes the selection, so the
        /// editor can show it at once.
        /// </summary>
        private void AddCheck()
        {
            var entry = new CustomCheckEntry();
            entry.TargetLanguageIds.Value.AddRange(Languages.Select(x => (object)x.Code).ToList());
            entry.IsActive.PropertyChanged += (o, e) => UpdateGroupHeader();
            _settingsService.Settings.Custom.Entries.Value.Add(entry);
            SelectedEntry = entry;
            UpdateGroupHeader();
        }

        private void DeleteCheck(CustomCheckEntry entry)
        {
            _settingsService.Settings.Custom.Entries.Value.Remove(entry);
            UpdateGroupHeader();
        }

        /// <summary>
        /// async void so it can be bound as a command; failures are caught inside and shown to the
        /// user, since nothing awaits this method.
        /// </summary>
        private async void ImportChecks()
        {
            IFileDialog fileDialog = _dialogService.GetImportCustomCheckDialog();
            if (fileDialog.ShowDialog())
            {
                try
                {
                    IsShowProgressRing = true;
                    var uploadedEntries = await _customEntryService.ImportAsync(fileDialog.FileName);
                    // Entries using PowerSyntax on either side are not imported; their names are
                    // collected and reported after the loop so the user can recreate them by hand.
                    var manualAdjustmentCheckNames = new List<string>();
                    foreach (var entry in uploadedEntries)
                    {
                        var isManualAdjustmentCheck = entry.SourceSettings.PowerSyntax.Value || entry.TargetSettings.PowerSyntax.Value;
                        if (isManualAdjustmentCheck)
                        {
                            manualAdjustmentCheckNames.Add(entry.Name.Value);
                        }
                        else
                        {
                            entry.IsActive.PropertyChanged += (o, e) => UpdateGroupHeader();
                            _settingsService.Settings.Custom.Entries.Value.Add(entry);
                        }
                    }
                    // Called once after the loop, not per entry, to refresh group headers for all
                    // added entries together.
                    UpdateGroupHeader();
                    if (manualAdjustmentCheckNames.Any())
                    {
                        var message = $"{VeriCustom.Resources.SettingsContent.ManualImportMessage}:{Environment.NewLine}{string.Join(Environment.NewLine, manualAdjustmentCheckNames)}";
                        _messageService.ShowInformationMessage(message);
                    }
                }
                catch (Exception ex)
                {
                    // Logs through the service locator, then shows the exception text; the
                    // progress ring is still cleared by the finally block.
                    var logger = ServiceLocator.Current.GetInstance<ILogger>();
                    logger.Error(ex);
                    _messageService.ShowErrorMessage(ex.Message);
                }
                finally
                {
                    IsShowProgressRing = false;
                }
            }
        }

        /// <summary>
        /// Export is offered only when at least one entry exists.
        /// </summary>
        private bool CanExportChecks()
        {
            return AllEntries.Any();
        }

        private void ExportChecks()
        {
            // Builds the suggested file name, e.g. project "Alpha" gives "Alpha_User-defined
            // checks", and with no current project "Unsaved project_User-defined checks".
            var projectName = _projectService?.CurrentProject?.Name ?? "Unsaved project";
            var defaultFileName = projectName + "_User-defined checks";
            var fileDialog = _dialogService.GetExportCustomCheckDialog(defaultFileName);

            try
            {
                if (fileDialog.ShowDialog())
                {
                    var exportContainer = CreateExportContainer();
                    _jsonSerializationService.Serialized(exportContainer, fileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                // Export errors are only written to the crash log; no message is shown to the user
                // here.
                CrashFileLogger.Log(ex, nameof(CustomSettingsViewModel) + "." + nameof(ExportChecks) + ".ShowDialog");
            }
        }

        /// <summary>
        /// The JSON round trip yields a separate object tree, so the language rewriting below
        /// changes only the exported data and not the live entries.
        /// </summary>
        private CustomChecksExportContainer CreateExportContainer()
        {
            // Serialize current settings to byte array
            var settingsBytes = _jsonSerializationService.Serialized(_settingsService.Settings.Custom);

            // Deserialize to CustomSettings
            var customSettings = _jsonSerializationService.Deserialized<CustomSettings>(settingsBytes);

            // Optimize target languages: if an entry has all languages, replace with "ALL"
            OptimizeLanguagesForExport(customSettings);

            return new CustomChecksExportContainer
            {
                Version = "1.0",
                ExportDate = DateTime.UtcNow,
                Settings = customSettings
            };
        }

        /// <summary>
        /// An entry whose language list has at least as many ids as there are available languages
        /// is exported as the single value "ALL". With 12 languages, an entry holding 12 ids
        /// becomes ["ALL"] while one holding 11 keeps its list; entries created by AddCheck and
        /// left unchanged therefore export as "ALL".
        /// </summary>
        private void OptimizeLanguagesForExport(CustomSettings settings)
        {
            var totalLanguages = Languages.Count;

            foreach (var entry in settings.Entries.Value)
            {
                var targetLanguages = entry.TargetLanguageIds.Value;

                // If entry has all languages (wildcard scenario), use "ALL" placeholder
                if (targetLanguages.Count >= totalLanguages)
                {
                    targetLanguages.Clear();
                    targetLanguages.Add("ALL");
                }
            }
        }

        /// <summary>
        /// When the settings object changes, the view must rebind AllEntries to the new collection,
        /// and the entries in it need their IsActive handlers attached.
        /// </summary>
        protected override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            OnPropertyChanged(nameof(AllEntries));
            SubscribeOnActivePropertyChanged();
        }

        private void UpdateGroupHeader()
        {
            // Just for adding changed tracking to group header
            OnPropertyChanged(nameof(RefreshGroupHeader));
        }

        /// <summary>
        /// Attaches a handler to each current entry; AddCheck and ImportChecks hook the entries
        /// they add themselves.
        /// </summary>
        private void SubscribeOnActivePropertyChanged()
        {
            foreach (var checkEntry in AllEntries)
            {
                checkEntry.IsActive.PropertyChanged += (o, e) => UpdateGroupHeader();
            }
        }
    }
}
