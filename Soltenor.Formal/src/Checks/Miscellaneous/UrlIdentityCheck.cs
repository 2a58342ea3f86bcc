/*
 * Reports web URLs that appear on only one side of a unit. URLs are found with a shared regex in
 * each side's original view and compared by their matched text.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Comparers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class UrlIdentityCheck : BaseCheck
    {
        private readonly FuncEqualityComparer<SegmentRangeMatch> _comparer;

        public UrlIdentityCheck()
        {
            // Equality and hashing both use the matched Value, so position is ignored and
            // comparison is case-sensitive.
            _comparer = new FuncEqualityComparer<SegmentRangeMatch>((x, y) => x.Value == y.Value, x => x.Value.GetHashCode());
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var sourceSegmentView = unit.Source.Views.Original;
            var targetSegmentView = unit.Target.Views.Original;

            var sourceUrls = sourceSegmentView.GetRangeMatches(RegexUtils.Urls.Web);
            var targetUrls = targetSegmentView.GetRangeMatches(RegexUtils.Urls.Web);

            // Except yields distinct items, so counts are not compared: a URL that appears twice
            // in the source and once in the target gives no error. Each missing list holds the
            // ranges of URLs that are absent from the other side.
            var sourceMissingIn = sourceUrls.Except(targetUrls, _comparer).ToList<SegmentRange>();
            var targetMissingIn = targetUrls.Except(sourceUrls, _comparer).ToList<SegmentRange>();

            if ((sourceMissingIn.Any() || targetMissingIn.Any()))
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.InconsistentUrls, unit, sourceMissingIn, targetMissingIn);
            }
        }
    }
}
