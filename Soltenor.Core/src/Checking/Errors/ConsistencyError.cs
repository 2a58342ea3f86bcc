/*
 * Represents one inconsistency found across several translation units, kept as an observable list
 * of unit view models whose first element supplies the source, target and similar-segment texts
 * shown for the error. The constructor fixes a GroupKey, and UpdateFrom only merges a freshly
 * computed error with the same key, reusing existing unit objects and reordering the list in
 * place. RefreshApplyFix gives each unit an ApplyFixBlock reason based on the fixer, the last
 * enabled flag and which units a fix may change. Fix copies a chosen unit onto those changeable
 * units through the fixer. Equality compares units regardless of order.
 */
namespace Soltenor.Core.Checking.Errors
{
    public class ConsistencyError : CheckError
    {
        #region Propeties

        /// <summary>
        /// Cached first unit that backs SourceText, TargetText and SimilarSegment; the
        /// CollectionChanged handler and UpdateFrom keep it current, and it keeps its old value if
        /// the list becomes empty.
        /// </summary>
        private Segments.ConsistencyTuViewModel _firstInconsistency;
        /// <summary>
        /// Last flag passed to RefreshApplyFix(bool), reused when UpdateFrom recomputes blocks
        /// through the parameterless overload.
        /// </summary>
        private bool _applyFixEnabled;

        public Segments.Fixers.IConsistencyFixer Fixer { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<Segments.ConsistencyTuViewModel> InconsistencyUnits { get; set; }

        public string GroupKey { get; private set; }

        public string SourceText => _firstInconsistency.SourceText;
        public string TargetText => _firstInconsistency.TargetText;
        public Segments.SegmentViewModel SimilarSegment => _firstInconsistency.SimilarSegment;

        #endregion

        #region Ctor

        /// <summary>
        /// The list must hold at least one unit, because First throws on an empty list; the first
        /// unit's Tu becomes the base error's unit and there are no highlights. IsFixable is true
        /// only when a fixer is given.
        /// </summary>
        public ConsistencyError(CheckErrorKind kind, System.Collections.Generic.List<Segments.ConsistencyTuViewModel> inconsistency, Segments.Fixers.IConsistencyFixer fixer)
            : base(kind, System.Linq.Enumerable.First(inconsistency).Tu, null, null)
        {
            Fixer = fixer;
            IsFixable = fixer != null;
            InconsistencyUnits = new System.Collections.ObjectModel.ObservableCollection<Segments.ConsistencyTuViewModel>(inconsistency);
            _firstInconsistency = System.Linq.Enumerable.First(InconsistencyUnits);
            GroupKey = BuildGroupKey(kind, _firstInconsistency);

            // Reacts only when the first element becomes a different instance, updating the cache
            // and raising a change for SimilarSegment.
            InconsistencyUnits.CollectionChanged += (o, e) =>
            {
                var first = System.Linq.Enumerable.FirstOrDefault(InconsistencyUnits);
                if (first != null && _firstInconsistency != first)
                {
                    _firstInconsistency = first;
                    OnPropertyChanged(nameof(SimilarSegment));
                }
            };
        }

        /// <summary>
        /// Key layout is the kind id formatted with "N", then "|source-target" language ids, then
        /// "|" and one text of the first unit: its source text for the TargetInconsistency kind,
        /// otherwise its target text.
        /// </summary>
        private static string BuildGroupKey(CheckErrorKind kind, Segments.ConsistencyTuViewModel unit)
        {
            var isTargetInconsistency = kind.Id == ErrorKind.Consistency.TargetInconsistency.Id;
            var languages = unit.Tu.Languages;
            return kind.Id.ToString("N") +
                   "|" + languages.Source.Id + "-" + languages.Target.Id +
                   "|" + (isTargetInconsistency ? unit.SourceText : unit.TargetText);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing without a fixer; otherwise each changeable unit other than updated is fixed
        /// with updated's Tu as the model.
        /// </summary>
        public void Fix(Segments.ConsistencyTuViewModel updated)
        {
            if (Fixer != null)
            {
                // The list is built before the first Fixer.Fix call, so the set of units to fix is
                // settled before any fix runs.
                foreach (var inconsistency in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Except(System.Linq.Enumerable.Where(InconsistencyUnits, IsChangedByFix), new[] { updated })))
                {
                    Fixer.Fix(inconsistency.Tu, updated.Tu);
                }
            }
        }

        public void RefreshApplyFix(bool enabled)
        {
            _applyFixEnabled = enabled;
            RefreshApplyFix();
        }

        /// <summary>
        /// Order of the checks decides the reason: NotFixable, then CheckWithoutTags when disabled,
        /// then NoChangeableSegments when no other unit is changeable, then AlreadyApplied when
        /// every changeable unit already has this unit's target, else None. Example with three
        /// changeable units whose targets are "x", "x", "y": total is 3, a unit with "x" gets 3 - 2
        /// = 1, so None; if all three are "x", 3 - 3 = 0 gives AlreadyApplied.
        /// </summary>
        private void RefreshApplyFix()
        {
            var changed = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(InconsistencyUnits, IsChangedByFix));
            var total = System.Linq.Enumerable.Count(changed, x => x == true);

            // Counts changeable units per target text, with a null target counted as the empty
            // string.
            var finalTargets = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.Ordinal);
            for (var i = 0; i < changed.Count; i++)
            {
                if (changed[i])
                {
                    var target = InconsistencyUnits[i].TargetText ?? string.Empty;
                    finalTargets.TryGetValue(target, out var seen);
                    finalTargets[target] = seen + 1;
                }
            }

            for (var i = 0; i < changed.Count; i++)
            {
                var unit = InconsistencyUnits[i];
                finalTargets.TryGetValue(unit.TargetText ?? string.Empty, out var convergingSiblings);
                if (Fixer == null || !unit.IsFixable)
                {
                    unit.ApplyFixBlock = Segments.ApplyFixBlock.NotFixable;
                }
                else if (!_applyFixEnabled)
                {
                    unit.ApplyFixBlock = Segments.ApplyFixBlock.CheckWithoutTags;
                }
                else if (total - (changed[i] ? 1 : 0) == 0)
                {
                    unit.ApplyFixBlock = Segments.ApplyFixBlock.NoChangeableSegments;
                }
                else if (total - convergingSiblings == 0)
                {
                    unit.ApplyFixBlock = Segments.ApplyFixBlock.AlreadyApplied;
                }
                else
                {
                    unit.ApplyFixBlock = Segments.ApplyFixBlock.None;
                }
            }
        }

        /// <summary>
        /// A unit is changeable only if it is editable and the protection service allows auto-fix
        /// on its Tu.
        /// </summary>
        private static bool IsChangedByFix(Segments.ConsistencyTuViewModel unit)
        {
            return unit.IsEditable && Segments.TuViewModel.ProtectionService.IsAutoFixEnabled(unit.Tu);
        }

        /// <summary>
        /// Throws when fresh is null or has a different GroupKey. Units matched by Tu are updated
        /// in place and kept; new ones are adopted; units missing from fresh are dropped; the final
        /// order follows fresh.
        /// </summary>
        public void UpdateFrom(ConsistencyError fresh)
        {
            if (fresh == null)
            {
                throw new System.ArgumentNullException(nameof(fresh));
            }

            if (!string.Equals(fresh.GroupKey, GroupKey, System.StringComparison.Ordinal))
            {
                throw new System.ArgumentException("Only an error of the same inconsistency group can be applied", nameof(fresh));
            }

            var target = new System.Collections.Generic.List<Segments.ConsistencyTuViewModel>(fresh.InconsistencyUnits.Count);

            foreach (var freshUnit in fresh.InconsistencyUnits)
            {
                // Matching uses Tu.Equals, so an existing view model is reused even when fresh
                // holds a different object for the same unit.
                var unit = System.Linq.Enumerable.FirstOrDefault(InconsistencyUnits, u => u.Tu.Equals(freshUnit.Tu));
                if (unit != null)
                {
                    unit.UpdateFrom(freshUnit);
                }
                else
                {
                    unit = freshUnit;
                    // The adopted unit is pointed at this error rather than at fresh.
                    unit.Error = this;
                }

                target.Add(unit);
            }

            SyncUnits(target);
            RefreshApplyFix();
            // fresh has at least one unit, as its constructor requires, so the list is not empty
            // here; all three text properties are raised even if the handler already updated the
            // cache.
            _firstInconsistency = System.Linq.Enumerable.First(InconsistencyUnits);
            OnPropertyChanged(nameof(SimilarSegment));
            OnPropertyChanged(nameof(SourceText));
            OnPropertyChanged(nameof(TargetText));
            // Runs last because CreateState reads the final unit list.
            ResetIgnore();
        }

        /// <summary>
        /// Makes InconsistencyUnits match target by reference, using removals and inserts instead
        /// of replacing the collection. Example: current [a, b, c] and target [c, a, d] give [a, c]
        /// after the first pass, then [c, a], then [c, a, d].
        /// </summary>
        private void SyncUnits(System.Collections.Generic.List<Segments.ConsistencyTuViewModel> target)
        {
            // Walks backwards so RemoveAt does not shift indexes still to be visited.
            for (var i = InconsistencyUnits.Count - 1; i >= 0; i--)
            {
                var unit = InconsistencyUnits[i];
                if (!System.Linq.Enumerable.Any(target, t => ReferenceEquals(t, unit)))
                {
                    InconsistencyUnits.RemoveAt(i);
                }
            }

            for (var i = 0; i < target.Count; i++)
            {
                var unit = target[i];
                var current = -1;
                for (var j = 0; j < InconsistencyUnits.Count; j++)
                {
                    if (ReferenceEquals(InconsistencyUnits[j], unit))
                    {
                        current = j;
                        break;
                    }
                }

                // Positions before i already match target, so a unit out of place is taken from
                // where it is, if present, and inserted at i.
                if (current != i)
                {
                    if (current >= 0)
                    {
                        InconsistencyUnits.RemoveAt(current);
                    }

                    InconsistencyUnits.Insert(i, unit);
                }
            }
        }

        /// <summary>
        /// Clears the ignore flag and rebuilds the state, since its key depends on the current
        /// units; an existing Comment is passed with the new state to _stateService.ChangeState.
        /// </summary>
        private void ResetIgnore()
        {
            IsIgnored = false;
            _state = CreateState();
            if (!string.IsNullOrEmpty(Comment))
            {
                _stateService.ChangeState(_state, Comment);
            }
        }

        protected override ErrorState CreateState()
        {
            // Uses the ordinally smallest FullPath, so the key does not depend on unit order:
            // paths "b/x" and "a/y" give "a/y". Throws if there are no units.
            var firstPath = System.Linq.Enumerable.First(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Select(InconsistencyUnits, u => u.FullPath), p => p, System.StringComparer.Ordinal));
            return new ErrorState(Kind.Id, firstPath, 0) { Word = GroupKey };
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ConsistencyError other))
            {
                return false;
            }

            if (this.InconsistencyUnits.Count != other.InconsistencyUnits.Count)
            {
                return false;
            }

            // Each unit is matched against a remaining unit of the other side so that the
            // comparison does not depend on unit order.
            var checkItems = System.Linq.Enumerable.ToList(other.InconsistencyUnits);
            foreach (var t in InconsistencyUnits)
            {
                var index = checkItems.FindIndex(c => t.Equals(c));
                if (index < 0)
                {
                    return false;
                }

                checkItems.RemoveAt(index);
            }

            return true;
        }

        /// <summary>
        /// Returns the hash of GroupKey, a string set once in the constructor.
        /// </summary>
        public override int GetHashCode()
        {
            return GroupKey.GetHashCode();
        }

        #endregion
    }
}
