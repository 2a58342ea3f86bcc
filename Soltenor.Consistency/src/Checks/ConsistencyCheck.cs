/*
 * Finds groups of translation units that share one side's filtered text but differ on the other,
 * and reports each such group as one consistency error. A full run clones each checkable unit's
 * source and target elements and runs them through the filter lists. It stores the resulting view
 * per unit in _viewCache, groups the views by the comparer's group value, and keeps groups whose
 * views differ under the comparer. For each kept group, the first view is diffed against the
 * second and every later view to build highlighted models. Rechecks reuse the cache: an edited
 * unit's view replaces its old entry, and only groups with matching values are regrouped, so
 * regrouping sees only units cached by an earlier run or CreateView call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Consistency.Checks.Filters;
using Soltenor.Core.Segments.Differs;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Core.Services;
using Soltenor.Core.Tasks;
using Soltenor.Utilities.Comparers;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Consistency.Checks
{
    public abstract class ConsistencyCheck : BaseCheck
    {
        private readonly IConsistencyFixer _consistencyFixer;
        private readonly IProtectionService _protectionService;
        private readonly List<IConsistencyFilter> _sourceFilters;
        private readonly List<IConsistencyFilter> _targetFilters;
        private readonly bool _ignoreProtected;
        /// <summary>
        /// Supplies both the key that gathers views into groups (GroupValue) and the equality that
        /// decides whether a group is inconsistent; the derived checks key on one side's text and
        /// compare the other side's.
        /// </summary>
        private readonly EqualGroupComparer<ConsistencyTuView, string> _groupComparer;
        /// <summary>
        /// Picks which segment view of a unit is diffed for highlights; the derived checks pick the
        /// tag-free view when tags are filtered out.
        /// </summary>
        private readonly Func<ConsistencyTuView, ISegmentView> _differenceView;
        private readonly ITokenizationService _tokenizationService;

        /// <summary>
        /// Latest view per unit from the current run and its rechecks; regrouping on recheck reads
        /// only these entries.
        /// </summary>
        protected Dictionary<ITranslationUnit, ConsistencyTuView> _viewCache = new Dictionary<ITranslationUnit, ConsistencyTuView>();

        protected ConsistencyCheck(
            IConsistencyFixer consistencyFixer,
            IProtectionService protectionService, 
            List<IConsistencyFilter> sourceFilters,
            List<IConsistencyFilter> targetFilters,
            bool ignoreProtected,
            EqualGroupComparer<ConsistencyTuView, string> groupComparer,
            Func<ConsistencyTuView, ISegmentView> differenceView,
            ITokenizationService tokenizationService)
        {
            _consistencyFixer = consistencyFixer;
            _protectionService = protectionService;
            _sourceFilters = sourceFilters;
            _targetFilters = targetFilters;
            _ignoreProtected = ignoreProtected;
            _groupComparer = groupComparer;
            _differenceView = differenceView;
            _tokenizationService = tokenizationService;
        }

        protected abstract CheckErrorKind GetErrorKind();

        public override IEnumerable<CheckError> CheckUnits(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            // A check run starts from an empty cache, so views of an earlier run are not regrouped.
            _viewCache.Clear();
            // Views are built eagerly here, so cancellation and progress happen before any
            // grouping; FindInconsistency itself is lazy and does its work only when the caller
            // enumerates the errors.
            var views = CreateTuViews(units, criteria);
            return FindInconsistency(views);
        }

        private List<ConsistencyTuView> CreateTuViews(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            var views = new List<ConsistencyTuView>();
            foreach (var tu in units.Where(IsCheckableTu))
            {
                var view = CreateView(tu);
                views.Add(view);
                // Checked after each view is built, so a cancel stops the loop by throwing
                // OperationCanceledException.
                criteria.CancellationTokenSource.Token.ThrowIfCancellationRequested();
                criteria.Progress.Report();
            }
            return views;
        }

        public virtual ConsistencyTuView CreateView(ITranslationUnit tu)
        {
            // Elements are cloned before filtering because filters remove and rewrite elements in
            // place; without the clone the unit's own segment would change.
            var sourceText = ApplyFilters(_sourceFilters, tu.Source.GetAllElements().Select(x => x.Clone()).ToList());
            var targetText = ApplyFilters(_targetFilters, tu.Target.GetAllElements().Select(x => x.Clone()).ToList());
            var isProtected = _protectionService.IsProtected(tu);
            var view = new ConsistencyTuView(tu, sourceText, targetText, GetErrorKind(), isProtected);

            // Either branch leaves exactly one entry per unit, holding the newest view.
            if (!_viewCache.ContainsKey(tu))
            {
                _viewCache.Add(tu, view);
            }
            else
            {
                _viewCache[tu] = view;
            }

            return view;
        }

        /// <summary>
        /// The view of an edited unit for a recheck. A unit this check no longer takes (its target
        /// emptied) leaves the cache and gets no view, as in a full check run.
        /// </summary>
        public ConsistencyTuView CreateRecheckView(ITranslationUnit tu)
        {
            if (IsCheckableTu(tu))
            {
                return CreateView(tu);
            }
            _viewCache.Remove(tu);
            return null;
        }

        /// <summary>
        /// One unit rechecked alone: the group it now falls in, judged against the cached views.
        /// </summary>
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // CreateView refreshes the cache first, so the grouping sees the unit's new text
            // rather than its old view; at most one error comes back.
            var error = RecheckConsistencyUnit(CreateView(unit));
            return error == null ? Enumerable.Empty<CheckError>() : new CheckError[] { error };
        }

        private static string ApplyFilters(
            List<IConsistencyFilter> filters,
            List<SegmentElement> elements)
        {
            // Filters run in list order on the same list, so each one sees the previous one's
            // output.
            foreach (var filter in filters)
            {
                filter.Apply(elements);
            }

            // Elements are joined with no separator and with tags in short form; the result is the
            // text that is grouped and compared, not shown.
            return elements.Select(x => x.GetText(Core.Domain.Enums.TagMode.Short)).ToDelimitedString(string.Empty);
        }

        public IEnumerable<ConsistencyError> FindInconsistency(List<ConsistencyTuView> views)
        {
            // Each group's first view is the reference, and only groups that
            // ValidateConsistencyGroup accepts survive. Example for a target check: A (source
            // "Save", target "Speichern"), B ("Save", "Sichern") and C ("Save", "Speichern") share
            // the group "Save"; B's target differs from A's, so the group is reported with all
            // three views.
            var viewsMatchedByGroupValue = from tv in views
                                           group tv by _groupComparer.GroupValue(tv) into tvg
                                           select new { tvg, firstView = tvg.First() }
                               into e
                                           where ValidateConsistencyGroup(e.firstView, e.tvg)
                                           select new { Title = e.firstView, Inconsistency = e.tvg.ToList() };

            foreach (var group in viewsMatchedByGroupValue)
            {
                var firstView = _differenceView(group.Title);
                var differ = new SegmentViewDiffer(firstView, firstView.SegmentLanguage, _tokenizationService);
                // Index 1 exists: a group passes only if some view differs from the first, and the
                // first matches itself, so the group holds at least two views.
                var secondView = _differenceView(group.Inconsistency[1]);
                var differences = differ.GetDifferences(secondView, secondView.SegmentLanguage);

                var models = new List<ConsistencyTuViewModel>
                {
                    CreateTuModel(group.Title, differences.Original),
                    CreateTuModel(group.Inconsistency[1], differences.Changed)
                };
                // Views from the third on get only changed-side highlights, each diffed against
                // the first view with the same differ.
                var remainingModels = group
                    .Inconsistency
                    .Skip(2)
                    .Select(incTuView => new { incTuView, view = _differenceView(incTuView) })
                    .Select(e => new { e.incTuView, highlighting = differ.GetChangedHighlighting(e.view, e.view.SegmentLanguage) })
                    .Select(e => CreateTuModel(e.incTuView, e.highlighting));

                models.AddRange(remainingModels);
                // One error per inconsistent group, carrying every view's model and the shared
                // fixer.
                yield return CheckErrorFactory.CreateConsistency(GetErrorKind(), models, _consistencyFixer);
            }
        }

        public bool ValidateConsistencyGroup(ConsistencyTuView first, IEnumerable<ConsistencyTuView> views)
        {
            // A group whose views all equal the first one is consistent and is never reported,
            // whatever their protection.
            var hasDifferences = views.Any(x => !_groupComparer.Equals(x, first));
            if (hasDifferences)
            {
                if (_ignoreProtected)
                {
                    // With the flag set, a group made only of protected units is skipped; one
                    // unprotected unit is enough to report it.
                    return views.Any(x => !x.IsProtected);
                }
                return true;
            }
            return false;
        }

        protected abstract ConsistencyTuViewModel CreateTuModel(ConsistencyTuView view, List<SegmentRange> highlights);

        public virtual ConsistencyError RecheckConsistencyUnit(ConsistencyTuView view)
        {
            var groupValue = _groupComparer.GroupValue(view);
            // Group values are compared as strings with ==, so the match is exact after filtering;
            // when called through RecheckTu, the edited view is already in the cache.
            var groupViews = _viewCache.Values.Where(x => _groupComparer.GroupValue(x) == groupValue).ToList();
            var errors = FindInconsistency(groupViews);
            return errors.FirstOrDefault();
        }

        public IEnumerable<ConsistencyError> RecheckGroups(IEnumerable<ConsistencyTuView> views)
        {
            // A set, so several edited units in one group cause a single regroup of that group.
            var groupValues = new HashSet<string>(views.Select(_groupComparer.GroupValue));
            if (groupValues.Count == 0)
            {
                return Enumerable.Empty<ConsistencyError>();
            }

            var groupViews = _viewCache.Values.Where(x => groupValues.Contains(_groupComparer.GroupValue(x))).ToList();
            var errors = FindInconsistency(groupViews);
            // ToList runs the lazy search now, against the cache as it stands at this call.
            return errors.ToList();
        }
    }
}
