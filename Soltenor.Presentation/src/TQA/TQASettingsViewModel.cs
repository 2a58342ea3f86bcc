/*
 * Backs the TQA settings tab: it lists the checks from the factory and, for the selected check,
 * shows one editable penalty-score row per error kind. The rows are rebuilt when the selection
 * changes or the settings change. Each row holds the same TQAPenaltyScores object that sits in the
 * settings list, so edits in the rows change the scores the calculation service later joins on.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.SpecificSettings.TQA;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.Resources;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.TQA
{
    [Export]
    public class TQASettingsViewModel : BaseSettingsViewModel
    {
        private TQACheck _selectedCheck;

        [ImportingConstructor]
        public TQASettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus) : base(settingsService, eventBus)
        {
            Checks = TQACheckFactory.CreateTQAChecks().AsObservable();
            ErrorGroups = new ObservableCollection<TQAErrorGroup>();
        }

        public override string HeaderInfo => Resources.Main.TQATabHeader;
        public override BaseSettings Settings => _settingsService.Settings.TQA;
        
        public ObservableCollection<TQACheck> Checks { get; set; }
        public ObservableCollection<TQAErrorGroup> ErrorGroups { get; set; }

        public TQACheck SelectedCheck
        {
            get => _selectedCheck;
            set
            {
                // Rebuilds the rows only when SetProperty reports a change.
                if (SetProperty(ref _selectedCheck, value))
                {
                    InitializeErrorGroup();
                }
            }
        }

        protected override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            InitializeErrorGroup();
        }

        private void InitializeErrorGroup()
        {
            // With no check selected, the empty array leaves ErrorGroups empty after the clear.
            // Two stored entries for one kind id would give two rows.
            var currentGroup = from k in SelectedCheck?.ErrorKinds ?? new Core.Checking.Errors.CheckErrorKind[0]
                               join s in _settingsService.Settings.TQA.PenaltyScores.Value on k.Id equals s.ErrorKindId into gr
                               from s in gr.DefaultIfEmpty()
                               select new TQAErrorGroup() { ErrorKind = k, Scores = s };
            ErrorGroups.Clear();
            foreach (var kv in currentGroup)
            {
                // A kind without stored scores gets a new entry appended to the settings, so every
                // shown row has a score object that is kept and later found by the join.
                if (kv.Scores == null)
                {
                    kv.Scores = new TQAPenaltyScores { ErrorKindId = kv.ErrorKind.Id };
                    _settingsService.Settings.TQA.PenaltyScores.Value.Add(kv.Scores);
                }

                ErrorGroups.Add(kv);
            }
        }
    }
}
