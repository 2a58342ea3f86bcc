/*
 * Provides the shared driver for checks. CheckUnits walks the unit list and collects each unit's
 * errors through RecheckUnit, then honours cancellation and reports progress after every unit.
 * RecheckUnit skips units whose target IsEmpty is true. Otherwise it passes the errors from the
 * subclass's RecheckTu through a lazy filter that removes highlight ranges on locked content. An
 * error whose highlights shrink gets a rebuilt SegmentViewModel and loses auto-fix. An error left
 * with no target highlights, or with only source highlights that all vanish, is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Core.Tasks;

namespace Soltenor.Core.Checking.Checks.Implementations
{
    public abstract class BaseCheck : ICheck
    {
        protected BaseCheck()
        {
        }

        /// <summary>
        /// Subclasses produce the raw errors for one unit here; the locked-content filter consumes
        /// this sequence lazily as its own result is enumerated.
        /// </summary>
        protected abstract IEnumerable<CheckError> RecheckTu(ITranslationUnit unit);
        protected virtual bool IsCheckableTu(ITranslationUnit tu)
        {
            return tu.Target.IsEmpty == false;
        }

        public virtual IEnumerable<CheckError> CheckUnits(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            var errors = new List<CheckError>();
            foreach (var unit in units)
            {
                errors.AddRange(RecheckUnit(unit));
                // Cancellation is checked after each unit's errors are added, so a cancelled run
                // throws OperationCanceledException and the errors gathered so far are never
                // returned.
                criteria.CancellationTokenSource.Token.ThrowIfCancellationRequested();
                criteria.Progress.Report();
            }

            return errors;
        }

        public virtual IEnumerable<CheckError> RecheckUnit(ITranslationUnit unit)
        {
            // The filter is an iterator, so for a direct caller the check runs, and errors are
            // changed, only when the returned sequence is enumerated.
            return IsCheckableTu(unit) ? FilterLockedContentErrors(RecheckTu(unit)) : Enumerable.Empty<CheckError>();
        }

        private static IEnumerable<CheckError> FilterLockedContentErrors(IEnumerable<CheckError> errors)
        {
            foreach (var e in errors)
            {
                // check target only if target has highlights and vice versa
                var checkTarget = e.Target?.Highlights != null && e.Target.Highlights.Any();
                var checkSource = e.Source?.Highlights != null && e.Source.Highlights.Any();

                // TrimLockedRanges returns null when every highlight ends up empty or locked,
                // which the two skips below treat as nothing left to report.
                var newTargetHighlights = checkTarget ? TrimLockedRanges(e.Target.Highlights) : null;
                var newSourceHighlights = checkSource ? TrimLockedRanges(e.Source.Highlights) : null;

                if (checkTarget && newTargetHighlights == null)
                    continue;

                // An emptied source drops the error only when the target had no highlights at all;
                // when target highlights survive, the source list is just left as it was.
                if (!checkTarget && checkSource && newSourceHighlights == null)
                    continue;

                var errorChanged = false;
                // use new highlights
                if (checkTarget && newTargetHighlights != null && newTargetHighlights.Count != e.Target.Highlights.Count)
                {
                    e.Target = new SegmentViewModel(e.Target.Segment, e.Tu.Languages.Target, newTargetHighlights);
                    errorChanged = true;
                }
                else if (checkTarget && newTargetHighlights != null)
                {
                    // An equal count can still hide ranges removed inside a highlight, so range
                    // counts are compared pairwise; pairing by index holds because no highlight
                    // was dropped.
                    for (var i = 0; i < newTargetHighlights.Count; i++)
                    {
                        if (newTargetHighlights[i].Ranges.Count != e.Target.Highlights[i].Ranges.Count)
                        {
                            e.Target = new SegmentViewModel(e.Target.Segment, e.Tu.Languages.Target, newTargetHighlights);
                            errorChanged = true;
                            break;
                        }
                    }
                }

                // Source highlights are replaced only when their count changes; ranges trimmed
                // inside a source highlight are not compared here.
                if (checkSource && newSourceHighlights != null && newSourceHighlights.Count != e.Source.Highlights.Count)
                {
                    e.Source = new SegmentViewModel(e.Source.Segment, e.Tu.Languages.Source, newSourceHighlights);
                    errorChanged = true;
                }

                // Any rebuilt highlight list sets IsFixable to false, which makes FixableError.Fix
                // do nothing for this error.
                if (errorChanged)
                    e.DisableAutoFix();

                yield return e;
            }
        }

        /// <summary>
        /// For each highlight, keeps only ranges whose Element is non-null and not locked content,
        /// and drops highlights left with none. It returns null rather than an empty list. For
        /// example, two highlights, one of which is entirely locked, yield a one-item list.
        /// </summary>
        private static List<SegmentRange> TrimLockedRanges(List<SegmentRange> highlights)
        {
            if (highlights == null || !highlights.Any())
            {
                return null;
            }

            var newHighlights = new List<SegmentRange>();
            foreach (var highlight in highlights)
            {
                if (highlight?.Ranges == null)
                {
                    continue;
                }

                var ranges = highlight.Ranges.Where(r => r?.Element != null && !r.Element.IsLockedContent()).ToList();
                if (ranges.Any())
                {
                    newHighlights.Add(new SegmentRange(ranges));
                }
            }

            // none of the highlights left; no point in checking an empty target
            if (!newHighlights.Any())
            {
                return null;
            }

            return newHighlights;
        }
    }
}
