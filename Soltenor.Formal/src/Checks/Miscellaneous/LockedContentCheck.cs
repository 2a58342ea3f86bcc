/*
 * Compares locked content between the source and target of a unit. Locked elements are collected
 * in document order and matched by their locked text. Unmatched locks on either side give one
 * inconsistency error and end the check. Only when both sides hold the same texts the same number
 * of times is their order compared position by position, which can give a second kind of error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class LockedContentCheck : BaseCheck
    {
        /// <summary>
        /// Units that IsCheckableTu rejects get an empty sequence, and RecheckTu is not run for
        /// them.
        /// </summary>
        public override IEnumerable<CheckError> RecheckUnit(ITranslationUnit unit)
        {
            if (!IsCheckableTu(unit))
            {
                return Enumerable.Empty<CheckError>();
            }

            return RecheckTu(unit);
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var sourceLocks = GetLocks(unit.Source);
            var targetLocks = GetLocks(unit.Target);

            // No locks on either side means there is nothing to report.
            if (sourceLocks.Count == 0 && targetLocks.Count == 0)
            {
                yield break;
            }

            var targetRemaining = new List<ValueTagSegmentElement>(targetLocks);
            var sourceMissing = new List<ValueTagSegmentElement>();

            // Each source lock consumes one equal target lock, so duplicates count. Source [A, B,
            // A] against target [A, B] leaves the second A in sourceMissing.
            foreach (var sourceLock in sourceLocks)
            {
                var index = targetRemaining.FindIndex(t => AreSame(sourceLock, t));
                if (index < 0)
                {
                    sourceMissing.Add(sourceLock);
                }
                else
                {
                    targetRemaining.RemoveAt(index);
                }
            }

            if (sourceMissing.Count > 0 || targetRemaining.Count > 0)
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.InconsistentLockedContent, unit, ToRanges(sourceMissing), ToRanges(targetRemaining));
                yield break;
            }

            // This is reached only when both lists are equal as multisets, so their counts match
            // and indexing targetLocks by i stays in range. Source [A, B] with target [B, A] flags
            // both positions.
            var sourceOrderBad = new List<SegmentRange>();
            var targetOrderBad = new List<SegmentRange>();
            for (var i = 0; i < sourceLocks.Count; i++)
            {
                if (!AreSame(sourceLocks[i], targetLocks[i]))
                {
                    sourceOrderBad.Add(ToRange(sourceLocks[i]));
                    targetOrderBad.Add(ToRange(targetLocks[i]));
                }
            }

            if (sourceOrderBad.Count > 0)
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.InconsistentOrderOfLockedContent, unit, sourceOrderBad, targetOrderBad);
            }
        }

        private static List<ValueTagSegmentElement> GetLocks(ISegment segment)
        {
            // Cast requires each locked element to be a ValueTagSegmentElement.
            return segment.GetAllElements().Where(e => e.IsLockedContent()).Cast<ValueTagSegmentElement>().ToList();
        }

        private static bool AreSame(ValueTagSegmentElement x, ValueTagSegmentElement y)
        {
            return string.Equals(GetLockedText(x), GetLockedText(y), StringComparison.Ordinal);
        }

        private static string GetLockedText(ValueTagSegmentElement lockTag)
        {
            // Value wins when it is non-empty; otherwise LongText is used, with null read as
            // empty, so two locks with no text compare equal.
            return !string.IsNullOrEmpty(lockTag.Value) ? lockTag.Value : lockTag.LongText ?? string.Empty;
        }

        private static List<SegmentRange> ToRanges(IEnumerable<ValueTagSegmentElement> locks)
        {
            return locks.Select(ToRange).ToList();
        }

        private static SegmentRange ToRange(ValueTagSegmentElement lockTag)
        {
            // The range spans LongText from offset 0 to its length minus 1; for "abc" that is 0 to
            // 2.
            var length = (lockTag.LongText ?? string.Empty).Length;
            return new SegmentRange(new ElementRange(lockTag, 0, length - 1));
        }
    }
}
