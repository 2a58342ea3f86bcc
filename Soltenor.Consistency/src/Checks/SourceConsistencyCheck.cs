/*
 * Reports units whose filtered targets match while their filtered sources differ: the comparer
 * keys groups on TargetText and compares SourceText. Highlights go on the source side only. Diffs
 * use the source's tag-free view when an IgnoreTagsConsistencyFilter is among the source filters,
 * and the original view otherwise.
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
    public class SourceConsistencyCheck : ConsistencyCheck
    {
        public SourceConsistencyCheck(
             IConsistencyFixer consistencyFixer, 
             IProtectionService protectionService,
             List<IConsistencyFilter> sourceFilters, 
             List<IConsistencyFilter> targetFilters, 
             bool reportProtected,
             ITokenizationService tokenizationService) : base(consistencyFixer, protectionService, sourceFilters, targetFilters, reportProtected, new EqualGroupComparer<ConsistencyTuView, string>((x, y) => x.SourceText == y.SourceText, x => x.GetHashCode(), x => x.TargetText), x => !sourceFilters.Any(f => f is IgnoreTagsConsistencyFilter) ? x.Tu.Source.Views.Original : x.Tu.Source.Views.OmitTags, tokenizationService)
        {
        }

        protected override CheckErrorKind GetErrorKind()
        {
            return ErrorKind.Consistency.SourceInconsistency;
        }

        /// <summary>
        /// The null third argument leaves the target without highlights, since only sources differ
        /// within a group.
        /// </summary>
        protected override ConsistencyTuViewModel CreateTuModel(ConsistencyTuView view, List<SegmentRange> highlights)
        {
            return new ConsistencyTuViewModel(view, highlights, null);
        }
    }
}
