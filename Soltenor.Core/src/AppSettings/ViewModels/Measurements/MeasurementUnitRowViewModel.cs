using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Mvvm;

namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    /// <summary>
    /// A single unit line in the editor: shared description, shared default symbols and
    /// a source and a target <see cref="SymbolCellViewModel"/>.
    /// </summary>
    public class MeasurementUnitRowViewModel : ViewModelBase
    {
        /// <summary>
        /// No statuses - the <see cref="Statuses"/> value for a clean unit.
        /// </summary>
        private static readonly IReadOnlyList<UnitStatus> NoStatuses = new UnitStatus[0];

        /// <summary>
        /// Notifies the editor of this unit's changes.
        /// </summary>
        private readonly Action<MeasurementUnitRowViewModel> _changed;

        /// <summary>
        /// The unit's description.
        /// </summary>
        private string _description;

        /// <summary>
        /// The unit's default symbols; never null, possibly empty.
        /// </summary>
        private List<string> _default;

        /// <summary>
        /// Gets the unit's stable page identifier.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the cell for the matrix's source language (the target language one on
        /// one-language matrixes).
        /// </summary>
        public SymbolCellViewModel Source { get; private set; }

        /// <summary>
        /// Gets the cell for the matrix's target language.
        /// </summary>
        public SymbolCellViewModel Target { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the matrix targets a single language (one
        /// cell per unit line).
        /// </summary>
        public bool IsSingleLanguage { get; private set; }

        /// <summary>
        /// The unit's problem findings; the empty collection while the unit is clean.
        /// </summary>
        private IReadOnlyList<UnitStatus> _statuses = NoStatuses;

        /// <summary>
        /// Initialises a new unit line.
        /// </summary>
        /// <param name="id">The unit's stable page identifier.</param>
        /// <param name="description">The unit's description.</param>
        /// <param name="defaults">The unit's default symbols.</param>
        /// <param name="sourceOwn">The unit's own source symbols, or <c>null</c>.</param>
        /// <param name="targetOwn">The unit's own target symbols, or <c>null</c>.</param>
        /// <param name="sourceLanguageName">The source cell's language name.</param>
        /// <param name="targetLanguageName">The target cell's language name.</param>
        /// <param name="singleLanguage">
        /// Whether the matrix has a single language; the target cell is then shared
        /// with the source slot.
        /// </param>
        /// <param name="changed">Notifies the editor of changes on this unit.</param>
        internal MeasurementUnitRowViewModel(
            Guid id,
            string description,
            List<string> defaults,
            List<string> sourceOwn,
            List<string> targetOwn,
            string sourceLanguageName,
            string targetLanguageName,
            bool singleLanguage,
            Action<MeasurementUnitRowViewModel> changed)
        {
            Id = id;
            _description = description ?? string.Empty;
            // Keeps the never-null invariant that HasDefault and Format rely on.
            _default = defaults ?? new List<string>();
            _changed = changed;
            IsSingleLanguage = singleLanguage;

            // The target cell is built first so that a single-language matrix shares
            // it between the source slot and the target slot.
            Target = new SymbolCellViewModel(this, targetLanguageName, targetOwn);
            Source = singleLanguage
                ? Target
                : new SymbolCellViewModel(this, sourceLanguageName, sourceOwn);
        }

        /// <summary>
        /// Gets or sets the unit's description.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                // SetProperty's result gates the report, so assigning an unchanged description
                // does not mark the unit as edited.
                if (SetProperty(ref _description, value ?? string.Empty))
                {
                    _changed(this);
                }
            }
        }

        /// <summary>
        /// Gets the unit's default symbols; never null, possibly empty.
        /// </summary>
        public List<string> Default { get { return _default; } }

        /// <summary>
        /// Gets a value indicating whether the unit has a default at all.
        /// </summary>
        public bool HasDefault { get { return _default.Count > 0; } }

        /// <summary>
        /// Gets or sets the default symbols rendered as text, for the single editable
        /// default cell (comma-separated; <c>null</c> when there is no default).
        /// </summary>
        public string DefaultText
        {
            get { return _default.Count > 0 ? SymbolCellViewModel.Format(_default) : null; }
            set { SetDefault(SymbolCellViewModel.Parse(value)); }
        }

        /// <summary>
        /// Sets the unit's default symbols and refreshes the dependent cells
        /// (inherited cells show the default).
        /// </summary>
        /// <param name="values">The new default symbols; may be <c>null</c>.</param>
        internal void SetDefault(List<string> values)
        {
            // Null is turned into an empty list so the default stays non-null and compares equal
            // to an existing empty default.
            values = values ?? new List<string>();
            if (SymbolCellViewModel.SameSymbols(values, _default))
            {
                return;
            }

            // Notifications come before the cells are refreshed and the editor is told, so
            // inherited cells read the new default.
            _default = values;
            OnPropertyChanged(nameof(Default));
            OnPropertyChanged(nameof(HasDefault));
            OnPropertyChanged(nameof(DefaultText));

            // Inherited cells reflect the default. On a single-language matrix the
            // source and target cells are the same instance: notify it once.
            Target.OnDefaultChanged();
            // Without this check a single-language cell would raise every notification twice.
            if (!ReferenceEquals(Source, Target))
            {
                Source.OnDefaultChanged();
            }

            _changed(this);
        }

        /// <summary>
        /// Reports that symbols changed outside the notifying setters (the cells call it).
        /// </summary>
        internal void NotifyChanged()
        {
            _changed(this);
        }

        /// <summary>
        /// Gets the problem findings on this unit (the empty collection while it is
        /// clean).
        /// </summary>
        public IReadOnlyList<UnitStatus> Statuses { get { return _statuses; } }

        /// <summary>
        /// Gets the worst severity among the findings; <see cref="UnitStatusSeverity.None"/>
        /// while the unit is clean.
        /// </summary>
        public UnitStatusSeverity StatusSeverity
        {
            get
            {
                // Max would throw on an empty sequence, so the clean case is handled first.
                return _statuses.Count == 0
                    ? UnitStatusSeverity.None
                    : _statuses.Max(s => s.Severity);
            }
        }

        /// <summary>
        /// Gets a value indicating whether any finding is a duplicate-spelling conflict.
        /// </summary>
        public bool HasConflict
        {
            get { return _statuses.Any(s => s.Kind == UnitStatusKind.DuplicateSpelling); }
        }

        /// <summary>
        /// Gets the glyph for the worst severity ("✖", "⚠", "ℹ"); empty when clean.
        /// </summary>
        public string StatusGlyph
        {
            get
            {
                switch (StatusSeverity)
                {
                    case UnitStatusSeverity.Error: return "✖";
                    case UnitStatusSeverity.Warning: return "⚠";
                    case UnitStatusSeverity.Info: return "ℹ";
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the unit's findings joined line by line in descending severity order
        /// (the status column's tooltip); <c>null</c> when clean.
        /// </summary>
        public string StatusTooltip
        {
            get
            {
                return _statuses.Count == 0
                    ? null
                    : string.Join(
                        Environment.NewLine,
                        _statuses.OrderByDescending(s => s.Severity).Select(s => s.Message));
            }
        }

        /// <summary>
        /// Sets the unit's findings, raising the dependent notifications; a
        /// <c>null</c> argument clears them.
        /// </summary>
        /// <param name="statuses">The new findings.</param>
        internal void SetStatuses(IReadOnlyList<UnitStatus> statuses)
        {
            // Statuses are not compared with the old ones; every call raises all five
            // notifications.
            _statuses = statuses ?? NoStatuses;
            OnPropertyChanged(nameof(Statuses));
            OnPropertyChanged(nameof(StatusSeverity));
            OnPropertyChanged(nameof(HasConflict));
            OnPropertyChanged(nameof(StatusGlyph));
            OnPropertyChanged(nameof(StatusTooltip));
        }
    }
}
