/*
 * Lets glossary columns be mapped to one source language, a term column and, for each target
 * language, columns for correct translations, forbidden translations and notes. LoadPreview fills
 * a per-header cache of sample values and picks a source language. It then either rebuilds
 * mappings from earlier ones or selects a first target language, and selecting a target language
 * finds or creates that language's GlossaryColumnsMappingModel. Each mapping's PropertyChanged
 * goes to a handler that fills previews from the cache, keeps a column in one role for a single
 * language, updates IsMapped flags and refreshes the summary. OK closes with the mappings kept,
 * while Cancel empties them before closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.Domain;
using Soltenor.Presentation.Languages.Interfaces;
using Soltenor.Presentation.Languages.ViewModels;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Domain.Glossaries;
using Language = Soltenor.Utilities.Languages.Language;
using LangKind = Soltenor.Utilities.Languages.LangKind;
using KindLanguage = Soltenor.Utilities.Languages.KindLanguage;

namespace Soltenor.Terminology.ViewModels.Settings {
    /// <summary>
    /// NonShared creation gives every import its own instance, so the preview cache and mappings
    /// are not shared between consumers.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SelectGlossaryColumnsViewModel : EnableClosedNotificationObject {
        /// <summary>
        /// Upper limit on non-blank sample values kept per column for previews.
        /// </summary>
        private const int PreviewItemsCount = 10;
        /// <summary>
        /// Keyed by header text and never cleared, so a header seen in an earlier LoadPreview call
        /// keeps its earlier samples; of duplicate headers only the first gets samples.
        /// </summary>
        private readonly Dictionary<string, List<string>> _previewItems;
        private int _totalTargetColumns;
        private readonly IProjectLanguageService _projectLanguageService;

        private List<LanguageViewModel> _languages;

        public List<LanguageViewModel> Languages {
            get => _languages;
            set => SetProperty(ref _languages, value);
        }

        /// <summary>
        /// Two views over the same Languages list so the source and target selectors keep separate
        /// current items; both are grouped by Kind and sorted by Kind, then LocalizedName.
        /// </summary>
        public ListCollectionView SourceLanguagesView { get; private set; }
        public ListCollectionView TargetLanguagesView { get; private set; }

        private LanguageViewModel _sourceLanguage;

        public LanguageViewModel SourceLanguage {
            get => _sourceLanguage;
            set {
                // Only a real change reaches the handler, which pushes the new source language
                // into every existing mapping.
                if( SetProperty(ref _sourceLanguage, value) ) {
                    OnSourceLanguageChanged();
                }
            }
        }

        private LanguageViewModel _targetLanguage;

        public LanguageViewModel TargetLanguage {
            get => _targetLanguage;
            set {
                // A real change finds or creates the mapping for the new language and makes it
                // SelectedMapping.
                if( SetProperty(ref _targetLanguage, value) ) {
                    OnTargetLanugageChanged();
                }
            }
        }

        private List<string> _columnHeaders;
        public List<string> ColumnHeaders {
            get => _columnHeaders;
            set => SetProperty(ref _columnHeaders, value);
        }

        /// <summary>
        /// Starts empty rather than null so bindings have a list before the first summary is
        /// computed.
        /// </summary>
        private List<string> _mappedColumnHeaders = new List<string>();

        public List<string> MappedColumnHeaders {
            get => _mappedColumnHeaders;
            set => SetProperty(ref _mappedColumnHeaders, value);
        }

        private string _termHeader;

        public string TermHeader {
            get => _termHeader;
            set {
                // Every mapping gets the new term header; whatever change notification the mapping
                // raises goes through the mapping handler, which refreshes its TermPreview.
                if( SetProperty(ref _termHeader, value) ) {
                    OnTermHeaderChanged();
                }
            }
        }

        private bool _showCorrect;

        public bool ShowCorrect {
            get => _showCorrect;
            set => SetProperty(ref _showCorrect, value);
        }

        private bool _showForbidden;

        public bool ShowForbidden {
            get => _showForbidden;
            set => SetProperty(ref _showForbidden, value);
        }

        private bool _showNotes;

        public bool ShowNotes {
            get => _showNotes;
            set => SetProperty(ref _showNotes, value);
        }

        private ObservableCollection<GlossaryColumnsMappingModel> _columnsMappings;

        public ObservableCollection<GlossaryColumnsMappingModel> ColumnMappings {
            get => _columnsMappings;
            set => SetProperty(ref _columnsMappings, value);
        }

        private GlossaryColumnsMappingModel _selectedMapping;

        public GlossaryColumnsMappingModel SelectedMapping {
            get => _selectedMapping;
            set => SetProperty(ref _selectedMapping, value);
        }

        private string _mappingSummary;

        public string MappingSummary {
            get => _mappingSummary;
            set => SetProperty(ref _mappingSummary, value);
        }

        private bool _ignoreFirstRow = true; // Default to true

        public bool IgnoreFirstRow {
            get => _ignoreFirstRow;
            set => SetProperty(ref _ignoreFirstRow, value);
        }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// ColumnMappings must exist before any SourceLanguage or TargetLanguage assignment,
        /// because their change handlers iterate it.
        /// </summary>
        [ImportingConstructor]
        public SelectGlossaryColumnsViewModel(IProjectLanguageService projectLanguageService) {
            _projectLanguageService = projectLanguageService;
            _previewItems = new Dictionary<string, List<string>>();
            ColumnMappings = new ObservableCollection<GlossaryColumnsMappingModel>();
            InitializeLanguages();
            InitializeCommands();
        }

        private void InitializeLanguages() {
            // Filled with Add after assignment, so the setter notified only for the empty list;
            // the views below are built after filling and see all languages.
            Languages = new List<LanguageViewModel>();

            foreach( KindLanguage kindLanguage in _projectLanguageService.GetProjectLanguages() ) {
                Languages.Add(new LanguageViewModel(kindLanguage, kindLanguage.Kind));
            }

            SourceLanguagesView = new ListCollectionView(Languages);
            TargetLanguagesView = new ListCollectionView(Languages);
            SourceLanguagesView.GroupDescriptions?.Add(new PropertyGroupDescription("Kind"));
            SourceLanguagesView.SortDescriptions.Add(new SortDescription("Kind", ListSortDirection.Ascending));
            SourceLanguagesView.SortDescriptions.Add(new SortDescription("LocalizedName", ListSortDirection.Ascending));

            TargetLanguagesView.GroupDescriptions?.Add(new PropertyGroupDescription("Kind"));
            TargetLanguagesView.SortDescriptions.Add(new SortDescription("Kind", ListSortDirection.Ascending));
            TargetLanguagesView.SortDescriptions.Add(new SortDescription("LocalizedName", ListSortDirection.Ascending));
        }

        public void LoadPreview(List<string> headers, List<List<string>> preivewItems, 
            ImportGlossaryMode mode, List<GlossaryColumnsMappingModel> initialMappings = null) {
            if( headers == null || headers.Count == 0 ) {
                return;
            }

            ColumnHeaders = headers;
            TermHeader = ColumnHeaders.FirstOrDefault();

            // Set visibility flags
            ShowCorrect = mode is ImportGlossaryMode.Correct or ImportGlossaryMode.Universal or ImportGlossaryMode.WithNotes;
            ShowForbidden = mode is ImportGlossaryMode.Forbidden or ImportGlossaryMode.Universal or ImportGlossaryMode.WithNotes;
            // Correct mode shows only correct columns and Forbidden mode only forbidden ones;
            // Universal and WithNotes show both, and only WithNotes shows notes.
            ShowNotes = mode is ImportGlossaryMode.WithNotes;

            // preivewItems is parallel to headers: entry i holds column i's values. With headers
            // [English, German, Notes] and items [[a, "", b], [x]], English caches [a, b], German
            // [x] and Notes an empty list.
            for( int i = 0; i < ColumnHeaders.Count; i++ ) {
                if( _previewItems.ContainsKey(ColumnHeaders[i]) ) {
                    continue;
                }

                if( i < preivewItems.Count ) {
                    _previewItems.Add(ColumnHeaders[i], preivewItems[i].Where(l => !string.IsNullOrWhiteSpace(l))
                        .Take(PreviewItemsCount)
                        .ToList());
                }
                else {
                    _previewItems.Add(ColumnHeaders[i], new List<string>());
                }
            }

            _totalTargetColumns = ColumnHeaders.Count - 1;

            // The first header is matched to a language's English name, preferring a Source-kind
            // language, then any kind, then the first language; the result is null only when
            // Languages is empty.
            SourceLanguage = Languages.FirstOrDefault(x =>
                                 x.Kind == LangKind.Source && x.Language.EnglishName == headers[0]) ??
                             Languages.FirstOrDefault(x => x.Language.EnglishName == headers[0]) ??
                             Languages.FirstOrDefault();

            // Apply initialMappings when present
            if( initialMappings != null && initialMappings.Any() ) {
                // Without earlier mappings, the first Target-kind language is chosen, or else the
                // second language in list order; that assignment creates its mapping through
                // OnTargetLanugageChanged.
                ApplyInitialMappings(initialMappings);
            }
            else {
                // Select the first target language if no mappings exist
                TargetLanguage = Languages.FirstOrDefault(x => x.Kind == LangKind.Target) ??
                                 Languages.Skip(1).FirstOrDefault();
            }

            // Runs last so the count covers the mappings and term header set above.
            UpdateMappingSummary();
        }

        /// <summary>
        /// Rebuilds earlier mappings against this instance's LanguageViewModel objects, matched by
        /// Language.Id. Entries whose language is not in the project are skipped, and headers
        /// absent from the preview cache are dropped. New mappings are appended to ColumnMappings
        /// without clearing it.
        /// </summary>
        private void ApplyInitialMappings(List<GlossaryColumnsMappingModel> initialMappings) {
            foreach( var initialMapping in initialMappings ) {
                var newLanguage = Languages.FirstOrDefault(l => l.Language.Id == initialMapping.TargetLanguage.Language.Id);
                if( newLanguage == null ) {
                    continue;
                }

                var mapping = new GlossaryColumnsMappingModel {
                    SourceLanguage = SourceLanguage,
                    TargetLanguage = newLanguage,
                    TermColumnHeader = initialMapping.TermColumnHeader
                };

                // TermColumnHeader was set in the initializer before this subscription, which is
                // why TermPreview is filled by hand just below.
                mapping.PropertyChanged += (obj, args) => OnPropertyChanged((GlossaryColumnsMappingModel)obj, args);

                if( !string.IsNullOrEmpty(initialMapping.TermColumnHeader) && 
                    _previewItems.ContainsKey(initialMapping.TermColumnHeader) ) {
                    mapping.TermPreview = _previewItems[initialMapping.TermColumnHeader];
                }

                if( !string.IsNullOrEmpty(initialMapping.CorrectColumnHeader) && 
                    _previewItems.ContainsKey(initialMapping.CorrectColumnHeader) ) {
                    mapping.CorrectColumnHeader = initialMapping.CorrectColumnHeader;
                    mapping.CorrectPreview = _previewItems[initialMapping.CorrectColumnHeader];
                    // Only correct, forbidden or notes columns mark a language as mapped; a term
                    // column alone does not.
                    newLanguage.IsMapped = true;
                }

                if( !string.IsNullOrEmpty(initialMapping.ForbiddenColumnHeader) && 
                    _previewItems.ContainsKey(initialMapping.ForbiddenColumnHeader) ) {
                    mapping.ForbiddenColumnHeader = initialMapping.ForbiddenColumnHeader;
                    mapping.ForbiddenPreview = _previewItems[initialMapping.ForbiddenColumnHeader];
                    newLanguage.IsMapped = true;
                }

                if( !string.IsNullOrEmpty(initialMapping.NotesColumnHeader) && 
                    _previewItems.ContainsKey(initialMapping.NotesColumnHeader) ) {
                    mapping.NotesColumnHeader = initialMapping.NotesColumnHeader;
                    mapping.NotesPreview = _previewItems[initialMapping.NotesColumnHeader];
                    newLanguage.IsMapped = true;
                }

                ColumnMappings.Add(mapping);
            }

            // Set TargetLanguage to the first mapped language
            var firstMapping = ColumnMappings.FirstOrDefault();
            if( firstMapping != null ) {
                // Writes the backing field so the setter's handler does not search or add a
                // mapping, then raises the change notification by hand so bindings still update.
                _targetLanguage = firstMapping.TargetLanguage;
                SelectedMapping = firstMapping;
                OnPropertyChanged(nameof(TargetLanguage));
            }
            else {
                // Select the first target language when nothing was mapped
                TargetLanguage = Languages.FirstOrDefault(x => x.Kind == LangKind.Target) ??
                                 Languages.Skip(1).FirstOrDefault();
            }
        }

        private void InitializeCommands() {
            // OK leaves ColumnMappings filled for the caller to read after Closed is set.
            OkCommand = new RelayCommand(() => Closed = true);
            CancelCommand = new RelayCommand(Cancel);
        }

        private void OnSourceLanguageChanged() {
            foreach( var mapping in ColumnMappings ) {
                mapping.SourceLanguage = SourceLanguage;
            }
        }

        private void OnTermHeaderChanged() {
            foreach( var mapping in ColumnMappings ) {
                mapping.TermColumnHeader = TermHeader;
            }
        }

        /// <summary>
        /// A null selection is ignored. Lookup uses LanguageViewModel.Equals, so at most one
        /// mapping is added per selected language through this path.
        /// </summary>
        private void OnTargetLanugageChanged() {
            if( TargetLanguage == null ) {
                return;
            }

            var mapping = ColumnMappings.FirstOrDefault(m => m.TargetLanguage.Equals(TargetLanguage));
            if( mapping == null ) {
                mapping = new GlossaryColumnsMappingModel {
                    SourceLanguage = SourceLanguage,
                    TargetLanguage = TargetLanguage
                };
                mapping.PropertyChanged += (obj, args) => OnPropertyChanged((GlossaryColumnsMappingModel)obj, args);
                // Assigned after subscribing, unlike in ApplyInitialMappings, so any change
                // notification it raises reaches the mapping handler.
                mapping.TermColumnHeader = TermHeader;
                ColumnMappings.Add(mapping);
            }

            SelectedMapping = mapping;
        }

        /// <summary>
        /// The term column only refreshes its preview and may be shared by any number of mappings.
        /// A correct, forbidden or notes header must be non-empty and a cached column. It is then
        /// taken away from the same role in other mappings, its preview is set and the language is
        /// marked mapped. A change to an empty or unknown header matches no branch, so the old
        /// preview and IsMapped stay as they were.
        /// </summary>
        private void OnPropertyChanged(GlossaryColumnsMappingModel mapping, PropertyChangedEventArgs args) {
            if( args.PropertyName == nameof(mapping.TermColumnHeader) &&
                !string.IsNullOrEmpty(mapping.TermColumnHeader) &&
                _previewItems.ContainsKey(mapping.TermColumnHeader)) {
                mapping.TermPreview = _previewItems[mapping.TermColumnHeader];
            }
            
            if( args.PropertyName == nameof(mapping.CorrectColumnHeader) && 
                !string.IsNullOrEmpty(mapping.CorrectColumnHeader) && 
                _previewItems.ContainsKey(mapping.CorrectColumnHeader) ) {
                ReassignColumn(mapping, mapping.CorrectColumnHeader, nameof(mapping.CorrectColumnHeader));
                mapping.CorrectPreview = _previewItems[mapping.CorrectColumnHeader];
                mapping.TargetLanguage.IsMapped = true;
            }
            else if( args.PropertyName == nameof(mapping.ForbiddenColumnHeader) && 
                     !string.IsNullOrWhiteSpace(mapping.ForbiddenColumnHeader) && 
                     _previewItems.ContainsKey(mapping.ForbiddenColumnHeader) ) {
                ReassignColumn(mapping, mapping.ForbiddenColumnHeader, nameof(mapping.ForbiddenColumnHeader));
                mapping.ForbiddenPreview = _previewItems[mapping.ForbiddenColumnHeader];
                mapping.TargetLanguage.IsMapped = true;
            }
            else if( args.PropertyName == nameof(mapping.NotesColumnHeader) && 
                     !string.IsNullOrWhiteSpace(mapping.NotesColumnHeader) && 
                     _previewItems.ContainsKey(mapping.NotesColumnHeader) ) {
                ReassignColumn(mapping, mapping.NotesColumnHeader, nameof(mapping.NotesColumnHeader));
                mapping.NotesPreview = _previewItems[mapping.NotesColumnHeader];
                mapping.TargetLanguage.IsMapped = true;
            }
            
            if (TargetLanguage != null) {
                // nameof(TargetLanguage.IsMapped) is just "IsMapped", so this notification is
                // raised on this view model under that name.
                OnPropertyChanged(nameof(TargetLanguage.IsMapped));
            }
            
            UpdateMappingSummary();
        }

        /// <summary>
        /// A column may fill a role for one target language only, though it may fill other roles.
        /// Example: German has Correct = "Col B"; setting French Correct to "Col B" clears German's
        /// correct header and preview and recomputes German's IsMapped.
        /// </summary>
        private void ReassignColumn(GlossaryColumnsMappingModel currentMapping, string columnHeader, string propertyName) {
            foreach( var mapping in ColumnMappings ) {
                if( mapping == currentMapping ) {
                    continue;
                }

                // Check if this mapping has the same column for the same property
                if( propertyName == nameof(currentMapping.CorrectColumnHeader) && 
                    mapping.CorrectColumnHeader == columnHeader ) {
                    mapping.CorrectColumnHeader = null;
                    mapping.CorrectPreview = null;
                    UpdateMappedState(mapping);
                }
                else if( propertyName == nameof(currentMapping.ForbiddenColumnHeader) && 
                         mapping.ForbiddenColumnHeader == columnHeader ) {
                    mapping.ForbiddenColumnHeader = null;
                    mapping.ForbiddenPreview = null;
                    UpdateMappedState(mapping);
                }
                else if( propertyName == nameof(currentMapping.NotesColumnHeader) && 
                         mapping.NotesColumnHeader == columnHeader ) {
                    mapping.NotesColumnHeader = null;
                    mapping.NotesPreview = null;
                    UpdateMappedState(mapping);
                }
            }
        }

        /// <summary>
        /// A language counts as mapped while any of its three role headers is non-empty; the term
        /// column is ignored.
        /// </summary>
        private void UpdateMappedState(GlossaryColumnsMappingModel mapping) {
            mapping.TargetLanguage.IsMapped = 
                !string.IsNullOrEmpty(mapping.CorrectColumnHeader) ||
                !string.IsNullOrEmpty(mapping.ForbiddenColumnHeader) ||
                !string.IsNullOrEmpty(mapping.NotesColumnHeader);
        }

        /// <summary>
        /// Counts distinct headers used in any role plus the term header. With 4 headers, term
        /// "English", German correct "German" and German notes "Notes", the text reads "Mapped 3 of
        /// 4 columns". A header reused across roles counts once, and a null ColumnHeaders counts as
        /// 0.
        /// </summary>
        private void UpdateMappingSummary() {
            var mappedColumns = new HashSet<string>();

            foreach( var mapping in ColumnMappings ) {
                if( !string.IsNullOrEmpty(mapping.CorrectColumnHeader) ) {
                    mappedColumns.Add(mapping.CorrectColumnHeader);
                }

                if( !string.IsNullOrEmpty(mapping.ForbiddenColumnHeader) ) {
                    mappedColumns.Add(mapping.ForbiddenColumnHeader);
                }

                if( !string.IsNullOrEmpty(mapping.NotesColumnHeader) ) {
                    mappedColumns.Add(mapping.NotesColumnHeader);
                }
            }

            if( !string.IsNullOrEmpty(TermHeader) ) {
                mappedColumns.Add(TermHeader);
            }

            MappedColumnHeaders = mappedColumns.ToList();
            MappingSummary = $"Mapped {mappedColumns.Count} of {ColumnHeaders?.Count ?? 0} columns";
        }

        private void Cancel() {
            // Clearing first means a caller reading ColumnMappings after close sees no mappings.
            ColumnMappings.Clear();
            Closed = true;
        }
    }
}
