/*
 * Holds the translation units of one file for the internal viewer and keeps them in step with
 * application messages. Load builds unit view models on a background task and hands them to the UI
 * dispatcher, where a version counter discards results from superseded loads. FinishLoad then
 * selects the requested unit and raises LoadCompleted with its index. LoadedFile is the key for
 * reuse: a Load for the same file skips rebuilding, and Clear resets it so the next Load rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Extensions;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Segments;
using Soltenor.Presentation.ConfigurationSettings.ViewModels;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.Files.InternalViewer
{
    [Export]
    public class InternalFileViewModel : ViewModelBase
    {
        /// <summary>
        /// The empty default handler keeps the event from being null even when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler<DataEventArgs<int>> LoadCompleted = (o, e) => { };
        public event System.Action CloseRequested;
        private readonly IClipboardService _clipboardService;
        /// <summary>
        /// Incremented by each Load that rebuilds; the dispatched callback compares against it to
        /// drop stale results.
        /// </summary>
        private int _loadVersion;

        public ObservableCollection<TuViewModel> Units { get; set; }

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private TuViewModel _selectedTu;
        public TuViewModel SelectedTu
        {
            get => _selectedTu;
            set => SetProperty(ref _selectedTu, value);
        }

        public OptionsSettingsViewModel Options { get; private set; }

        private string _sourceLanguage;
        public string SourceLanguage
        {
            get => _sourceLanguage;
            set => SetProperty(ref _sourceLanguage, value);
        }

        private string _targetLanguage;
        public string TargetLanguage
        {
            get => _targetLanguage;
            set => SetProperty(ref _targetLanguage, value);
        }

        private string _loadedFile;
        public string LoadedFile
        {
            get => _loadedFile;
            set => SetProperty(ref _loadedFile, value);
        }

        public ICommand CopySegmentCommand { get; private set; }

        [ImportingConstructor]
        public InternalFileViewModel(OptionsSettingsViewModel settingsViewModel, IEventBus eventBus, IClipboardService clipboardService)
        {
            _clipboardService = clipboardService;
            // Starting a check or clearing the files closes the viewer; removing the loaded file
            // only clears it.
            eventBus.Subscribe<StartCheckingMessage>(this, x => Close());
            eventBus.Subscribe<FilesClearMessage>(this, x => Close());
            eventBus.Subscribe<FileRemovedMessage>(this, x =>
            {
                if (x.File.FullName == LoadedFile)
                    Clear();
            });
            // A newly selected error moves the viewer to that error's unit, loading its file if
            // needed.
            eventBus.Subscribe<SelectedErrorChanged>(this, x => SelectTu(x.SelectedError.Tu));
            Options = settingsViewModel;
            Units = new ObservableCollection<TuViewModel>();
            CopySegmentCommand = new RelayCommand(CopySegment);
        }

        public void Load(IBlFile file, int index)
        {
            if (file == null)
                return;
            // Same file already loaded: skip rebuilding and just refresh and reselect.
            if (LoadedFile != file.FullName)
            {
                // Example: loading file A and then file B gives versions 1 and 2. If A's units
                // arrive after B has started, 1 != 2 and A's units are discarded.
                int version = ++_loadVersion;
                IsLoading = true;
                Units.Clear();
                // Set before the background work so a repeated Load for this file takes the reuse
                // branch.
                LoadedFile = file.FullName;
                SourceLanguage = file.Languages?.Source?.LocalizedName ?? string.Empty;
                TargetLanguage = file.Languages?.Target?.LocalizedName ?? string.Empty;

                var translationUnits = file.TranslationUnits;
                Task.Run(() =>
                {
                    try
                    {
                        var items = translationUnits.Select(x => new TuViewModel(x)).ToList();
                        // With no current application there is no dispatcher, so the built items
                        // are dropped and only the loading flag is reset.
                        System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher;
                        if (dispatcher != null)
                        {
                            dispatcher.BeginInvoke((System.Action)delegate
                            {
                                try
                                {
                                    if (version != _loadVersion)
                                        return;
                                    // Adding through the dispatcher keeps the collection changes
                                    // on the UI thread.
                                    Units.AddRange(items);
                                    FinishLoad(index);
                                }
                                catch (Exception ex)
                                {
                                    IsLoading = false;
                                    CrashFileLogger.Log(ex, "InternalFileViewModel.Load.UI");
                                }
                            });
                        }
                        else
                        {
                            IsLoading = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        IsLoading = false;
                        CrashFileLogger.Log(ex, "InternalFileViewModel.Load");
                    }
                });
            }
            else
            {
                FinishLoad(index);
            }
        }

        /// <summary>
        /// Refreshes each unit, then selects Units[index] and notifies the view; index must lie
        /// within Units or the indexer throws. With no units, it only clears the loading flag.
        /// </summary>
        private void FinishLoad(int index)
        {
            foreach (var unit in Units)
                unit.Refresh();

            if (Units.Any())
            {
                SelectedTu = Units[index];
                LoadCompleted.Raise(new DataEventArgs<int>(index));
            }
            IsLoading = false;
        }

        /// <summary>
        /// Nulling LoadedFile forces the next Load of any file to rebuild.
        /// </summary>
        public void Clear()
        {
            Units.Clear();
            LoadedFile = null;
        }

        private void Close()
        {
            Clear();
            CloseRequested.Raise();
        }

        private void CopySegment()
        {
            _clipboardService.Copy(SelectedTu);
        }

        /// <summary>
        /// If units from another file are loaded, reloads at this unit's index. Otherwise it
        /// searches the current units and leaves null if none is equal.
        /// </summary>
        private void SelectTu(ITranslationUnit tu)
        {
            if (Units.Any() && tu.FullFileName != LoadedFile)
                Load(tu.File, tu.Index);
            else
                SelectedTu = Units.FirstOrDefault(u => u.Tu.Equals(tu));
        }
    }
}
