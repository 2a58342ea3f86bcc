/*
 * Backs an editable table of measurement units that shows each unit's default symbols beside the
 * source and target cultures' symbols, with a filter mode, a search box and counters. The
 * constructor builds one row per entry of the settings' units list, resolving each unit against
 * the target and source culture settings. Adding, deleting, row edits and bulk filling all end in
 * Persist. Persist rewrites the units list and each culture's override list from the rows, then
 * recomputes row statuses and counters. The _batch flag makes row change callbacks skip Persist
 * while rows are created or filled in bulk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.Mvvm;

namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    public class MeasurementUnitsTableViewModel : ViewModelBase
    {
        private readonly MeasurementSettings _settings;
        private readonly MeasurementCultureSpecificSettings _source, _target;
        /// <summary>
        /// True when the caller asks for it or when source and target are the same object; it turns
        /// off source-side persisting, source statuses and source search.
        /// </summary>
        private readonly bool _singleLanguage;
        /// <summary>
        /// While true, OnRowChanged returns without persisting, so a bulk operation can persist
        /// once at its end.
        /// </summary>
        private bool _batch;
        private string _searchText = string.Empty;
        private UnitsFilterMode _filterMode;
        /// <summary>
        /// Counts over all rows, independent of the current filter and search.
        /// </summary>
        private int _totalCount, _targetMissingCount, _targetInheritedCount, _conflictCount, _emptyDefaultCount;
        private string _countersText = string.Empty;

        public ObservableCollection<MeasurementUnitRowViewModel> Rows { get; private set; }
        public ICollectionView RowsView { get; private set; }
        public IReadOnlyList<UnitsFilterModeItem> FilterModes { get; private set; }
        public string SourceLanguageName { get; private set; }
        public string TargetLanguageName { get; private set; }
        public bool IsSingleLanguage { get { return _singleLanguage; } }
        public string SourceColumnHeader { get; private set; }
        public string TargetColumnHeader { get; private set; }
        public string FillDefaultsCaption { get; private set; }

        public System.Windows.Input.ICommand AddUnitCommand { get; private set; }
        public System.Windows.Input.ICommand DeleteUnitCommand { get; private set; }

        public MeasurementUnitsTableViewModel(MeasurementSettings settings, MeasurementCultureSpecificSettings source,
            MeasurementCultureSpecificSettings target, string sourceLanguageName, string targetLanguageName, bool singleLanguage)
        {
            _settings = settings;
            _target = target;
            // Comparing the two settings objects by reference means passing the same culture twice
            // also gives single-language mode.
            _singleLanguage = singleLanguage || source == target;
            // Single language: the Source column mirrors the target's own values.
            _source = _singleLanguage ? target : source;
            SourceLanguageName = sourceLanguageName ?? string.Empty;
            TargetLanguageName = targetLanguageName ?? string.Empty;
            SourceColumnHeader = string.Format(Resources.Common.UnitSourceColumnHeader, SourceLanguageName);
            TargetColumnHeader = string.Format(_singleLanguage ? Resources.Common.UnitSymbolColumnHeader : Resources.Common.UnitTargetColumnHeader, TargetLanguageName);
            FillDefaultsCaption = string.Format(Resources.Common.UnitFillDefaultsFromSource, SourceLanguageName);
            FilterModes = new[]
            {
                new UnitsFilterModeItem(UnitsFilterMode.All, Resources.Common.UnitFilterAll),
                new UnitsFilterModeItem(UnitsFilterMode.Missing, Resources.Common.UnitFilterMissing),
                new UnitsFilterModeItem(UnitsFilterMode.Inherited, Resources.Common.UnitFilterInherited),
                new UnitsFilterModeItem(UnitsFilterMode.Conflicts, Resources.Common.UnitFilterConflicts),
            };

            // Any row change callback raised while rows are built returns early, because Persist
            // would read Rows before it is assigned.
            _batch = true;
            Rows = new ObservableCollection<MeasurementUnitRowViewModel>(_settings.UnitsList.Value.Select(CreateRow));
            _batch = false;

            // Every later refresh of this view goes through RefreshView, which reapplies
            // FilterRow.
            RowsView = new ListCollectionView(Rows) { Filter = FilterRow };
            AddUnitCommand = new Prism.Commands.RelayCommand(AddUnit);
            DeleteUnitCommand = new Prism.Commands.RelayCommand<MeasurementUnitRowViewModel>(DeleteUnit);
            // Statuses and counters are computed once here; afterwards only Persist recomputes
            // them.
            RecomputeStatuses();
            RecomputeCounters();
        }

        public string SearchText
        {
            get { return _searchText; }
            set { if (SetProperty(ref _searchText, value ?? string.Empty)) RefreshView(); }
        }

        public UnitsFilterMode FilterMode
        {
            get { return _filterMode; }
            set { if (SetProperty(ref _filterMode, value)) RefreshView(); }
        }

        // The view is not refreshed while an item is being edited or added.
        private void RefreshView()
        {
            var e = RowsView as IEditableCollectionView;
            // A WPF ListCollectionView throws if Refresh is called during an AddNew or EditItem
            // transaction, so the refresh is skipped rather than attempted.
            if (e != null && (e.IsEditingItem || e.IsAddingNew)) return;
            RowsView.Refresh();
        }

        private bool FilterRow(object item)
        {
            var row = item as MeasurementUnitRowViewModel;
            if (row == null) return false;
            switch (_filterMode)
            {
                case UnitsFilterMode.Missing:
                    // A row counts as missing if its target has no symbols, or in two-language
                    // mode if its source has none; for example target None with source set is
                    // kept, while target set with source set is dropped.
                    if (row.Target.State != SymbolCellState.None && (_singleLanguage || row.Source.State != SymbolCellState.None)) return false;
                    break;
                case UnitsFilterMode.Inherited:
                    if (row.Target.State != SymbolCellState.Inherited) return false;
                    break;
                case UnitsFilterMode.Conflicts:
                    if (!row.HasConflict) return false;
                    break;
            }
            if (string.IsNullOrWhiteSpace(_searchText)) return true;
            // The search is a trimmed, case-insensitive substring match, and source text is
            // searched only when there are two languages.
            var text = _searchText.Trim();
            return Contains(row.Description, text) || Contains(row.DefaultText, text)
                || Contains(row.Target.EffectiveText, text) || (!_singleLanguage && Contains(row.Source.EffectiveText, text));
        }

        private static bool Contains(string value, string text)
        {
            return !string.IsNullOrEmpty(value) && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // Counters over all rows; they ignore the filter.
        public int TotalCount { get { return _totalCount; } private set { SetProperty(ref _totalCount, value); } }
        public int TargetMissingCount { get { return _targetMissingCount; } private set { SetProperty(ref _targetMissingCount, value); } }
        public int TargetInheritedCount { get { return _targetInheritedCount; } private set { SetProperty(ref _targetInheritedCount, value); } }
        public int ConflictCount { get { return _conflictCount; } private set { SetProperty(ref _conflictCount, value); } }
        public int EmptyDefaultCount { get { return _emptyDefaultCount; } private set { SetProperty(ref _emptyDefaultCount, value); } }
        public string CountersText { get { return _countersText; } private set { SetProperty(ref _countersText, value); } }
        /// <summary>
        /// Derived from the field rather than stored, so RecomputeCounters raises its change
        /// notification by hand.
        /// </summary>
        public bool HasEmptyDefaults { get { return _emptyDefaultCount > 0; } }

        private void RecomputeCounters()
        {
            TotalCount = Rows.Count;
            TargetMissingCount = Rows.Count(r => r.Target.State == SymbolCellState.None);
            TargetInheritedCount = Rows.Count(r => r.Target.State == SymbolCellState.Inherited);
            ConflictCount = Rows.Count(r => r.HasConflict);
            EmptyDefaultCount = Rows.Count(r => !r.HasDefault);
            // EmptyDefaultCount is not part of this text; it is exposed only through its own
            // property and HasEmptyDefaults.
            CountersText = string.Format(Resources.Common.UnitCounters, TotalCount, TargetLanguageName, TargetMissingCount, TargetInheritedCount, ConflictCount);
            OnPropertyChanged("HasEmptyDefaults");
        }

        private void AddUnit()
        {
            // The new unit starts from a default MeasurementUnit and is written to settings at
            // once.
            var row = CreateRow(new MeasurementUnit());
            Rows.Add(row);
            Persist();
        }

        private void DeleteUnit(MeasurementUnitRowViewModel row)
        {
            // A null row, or one no longer in Rows, changes nothing and writes nothing.
            if (row != null && Rows.Remove(row)) Persist();
        }

        // Fills only rows without a default whose source has its own value.
        public int FillEmptyDefaultsFromSource()
        {
            var filled = 0;
            // Row callbacks from SetDefault skip Persist during the loop; the finally block clears
            // the flag even if a row throws.
            _batch = true;
            try
            {
                foreach (var row in Rows.Where(r => !r.HasDefault && r.Source.HasOwnValue))
                {
                    // ToList copies the source symbols, so later edits of the source cell do not
                    // change the new default.
                    row.SetDefault(row.Source.OwnValue.ToList());
                    filled++;
                }
            }
            finally
            {
                _batch = false;
            }
            // A single Persist writes all filled rows; with nothing filled, the settings are left
            // untouched.
            if (filled > 0) Persist();
            return filled;
        }

        private MeasurementUnitRowViewModel CreateRow(MeasurementUnit unit)
        {
            var targetResolved = MeasurementUnitResolver.Resolve(unit, _target);
            // In single-language mode the target resolution is reused, so the Source and Target
            // cells start from the same values.
            var sourceResolved = _singleLanguage ? targetResolved : MeasurementUnitResolver.Resolve(unit, _source);
            return new MeasurementUnitRowViewModel(unit.Id, unit.Description, targetResolved.Default,
                sourceResolved.Own, targetResolved.Own, SourceLanguageName, TargetLanguageName, _singleLanguage, OnRowChanged);
        }

        private void OnRowChanged(MeasurementUnitRowViewModel row)
        {
            if (_batch) return;
            Persist();
        }

        private void Persist()
        {
            // The whole units list is replaced, so row order and deletions are carried into the
            // settings.
            _settings.UnitsList.Value = Rows.Select(r => new MeasurementUnit { Id = r.Id, Description = r.Description, DefaultValue = r.Default.ToList() }).ToList();

            PersistCulture(_target, r => r.Target);
            // Skipped in single-language mode because _source is _target there and would be
            // written twice.
            if (!_singleLanguage) PersistCulture(_source, r => r.Source);
            RecomputeStatuses();
            RecomputeCounters();
        }

        private void PersistCulture(MeasurementCultureSpecificSettings culture, Func<MeasurementUnitRowViewModel, SymbolCellViewModel> cell)
        {
            // Override entries whose Id matches no current row are carried over unchanged; entries
            // for current rows are dropped and rebuilt from the cells.
            var known = new HashSet<Guid>(Rows.Select(r => r.Id));
            var exceptions = (culture.LocalizedMeasurementUnits.Value ?? new List<CultureSpecificMeasurementUnit>()).Where(u => !known.Contains(u.Id)).ToList();
            // Only cells that hold their own value produce an entry; for example, a cell reset to
            // inherit leaves no entry for that row, while an entry for an Id not in Rows survives.
            var own = Rows.Where(r => cell(r).HasOwnValue).Select(r => new CultureSpecificMeasurementUnit { Id = r.Id, Value = cell(r).OwnValue.ToList() });
            culture.LocalizedMeasurementUnits.Value = exceptions.Concat(own).ToList();
        }

        // Duplicate spellings are found among the cells of the same kind (targets with targets, sources with sources).
        private void RecomputeStatuses()
        {
            // Built once per pass, so finding duplicates across all rows costs one lookup per
            // spelling rather than a scan over every row.
            var targetSpellings = CollectSpellings(r => r.Target);
            var sourceSpellings = _singleLanguage ? null : CollectSpellings(r => r.Source);
            foreach (var row in Rows)
            {
                var statuses = new List<UnitStatus>();
                if (row.Target.State == SymbolCellState.None)
                    statuses.Add(new UnitStatus(UnitStatusKind.TargetNone, UnitStatusSeverity.Error, string.Format(Resources.Common.UnitStatusTargetNone, TargetLanguageName)));
                if (!_singleLanguage && row.Source.State == SymbolCellState.None)
                    statuses.Add(new UnitStatus(UnitStatusKind.SourceNone, UnitStatusSeverity.Error, string.Format(Resources.Common.UnitStatusSourceNone, SourceLanguageName)));
                if (!row.HasDefault)
                    statuses.Add(new UnitStatus(UnitStatusKind.DefaultEmpty, UnitStatusSeverity.Warning, Resources.Common.UnitStatusDefaultEmpty));
                AddDuplicates(statuses, row, row.Target, targetSpellings);
                if (!_singleLanguage) AddDuplicates(statuses, row, row.Source, sourceSpellings);
                // This informational status needs the target cell in state None while its
                // effective symbols equal the source's.
                if (!_singleLanguage && row.Target.State == SymbolCellState.None && SymbolCellViewModel.SameSymbols(row.Target.Effective, row.Source.Effective))
                    statuses.Add(new UnitStatus(UnitStatusKind.SameAsSource, UnitStatusSeverity.Info, Resources.Common.UnitStatusSameAsSource));
                row.SetStatuses(statuses);
            }
        }

        private Dictionary<string, List<MeasurementUnitRowViewModel>> CollectSpellings(Func<MeasurementUnitRowViewModel, SymbolCellViewModel> cell)
        {
            // Spellings are compared case-sensitively, so "Km" and "km" are not duplicates.
            var spellings = new Dictionary<string, List<MeasurementUnitRowViewModel>>(StringComparer.Ordinal);
            foreach (var row in Rows)
            {
                // Distinct keeps a row from being listed twice for one spelling, so it is never
                // reported as its own duplicate.
                foreach (var spelling in cell(row).Effective.Distinct(StringComparer.Ordinal))
                {
                    List<MeasurementUnitRowViewModel> owners;
                    if (!spellings.TryGetValue(spelling, out owners)) spellings[spelling] = owners = new List<MeasurementUnitRowViewModel>();
                    owners.Add(row);
                }
            }
            return spellings;
        }

        private static void AddDuplicates(List<UnitStatus> statuses, MeasurementUnitRowViewModel row, SymbolCellViewModel cell, Dictionary<string, List<MeasurementUnitRowViewModel>> spellings)
        {
            foreach (var spelling in cell.Effective.Distinct(StringComparer.Ordinal))
            {
                List<MeasurementUnitRowViewModel> owners;
                if (!spellings.TryGetValue(spelling, out owners)) continue;
                // One warning per shared spelling, naming the first other owner; for example, if
                // rows A and B both use "km", A's warning names B and B's names A.
                var other = owners.FirstOrDefault(r => !ReferenceEquals(r, row));
                if (other != null) statuses.Add(new UnitStatus(UnitStatusKind.DuplicateSpelling, UnitStatusSeverity.Warning, string.Format(Resources.Common.UnitStatusDuplicateSpelling, spelling, other.Description)));
            }
        }
    }
}
