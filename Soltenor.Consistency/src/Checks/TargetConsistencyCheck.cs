/*
 * Reports units whose filtered sources match while their filtered targets differ: groups are keyed
 * on SourceText and views are compared by TargetText. Diffs use the target's tag-free view when an
 * IgnoreTagsConsistencyFilter is among the target filters. Highlights go on the target side only.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Core.Services;
using Soltenor.Core.Segments;
using Soltenor.Consistency.Checks.Filters;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Comparers;

namespace Soltenor.Consistency.Checks
{
    public class TargetConsistencyCheck : ConsistencyCheck
    {
        public TargetConsistencyCheck(
             IConsistencyFixer consistencyFixer, 
             IProtectionService protectionService, 
             List<IConsistencyFilter> sourceFilters, 
             List<IConsistencyFilter> targetFilters, 
             bool reportProtected,
             ITokenizationService tokenizationService) : base(consistencyFixer, protectionService, sourceFilters, targetFilters, reportProtected, new EqualGroupComparer<ConsistencyTuView, string>((x, y) => x.TargetText == y.TargetText, x => x.GetHashCode(), x => x.SourceText), x => !targetFilters.Any(f => f is IgnoreTagsConsistencyFilter) ? x.Tu.Target.Views.Original : x.Tu.Target.Views.OmitTags, tokenizationService)
        {
        }

        protected override CheckErrorKind GetErrorKind()
        {
            return ErrorKind.Consistency.TargetInconsistency;
        }

        protected override ConsistencyTuViewModel CreateTuModel(ConsistencyTuView view, List<SegmentRange> highlights)
        {
            return new ConsistencyTuViewModel(view, null, highlights);
        }

        /// <summary>
        /// Every unit is checked, including those with an empty target, so an empty target counts
        /// as differing from filled ones in its group, and CreateRecheckView never drops a unit
        /// from this check's cache.
        /// </summary>
        protected override bool IsCheckableTu(ITranslationUnit tu)
        {
            return true;
        }
    }
}
