/*
 * Flags a translation unit when the entities found in its source and target do not correspond. It
 * collects every match of the Entity pattern from the original view of each side, hands both lists
 * to a StringDiffer, and reports one DifferentEntities error when either side has unmatched
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Differs;
using Soltenor.Utilities.Regexes;
using static Soltenor.Core.Checking.Errors.ErrorKind.Formal;

namespace Soltenor.Formal.Checks.Tags
{
    internal class EntitiesCheck : BaseCheck
    {
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // Matches are taken from the Original view of each segment, so entities are compared
            // as they appear in the raw text.
            var sourceMatches = unit.Source.Views.Original.GetRangeMatches(RegexUtils.Tags.Entity);
            var targetMatches = unit.Target.Views.Original.GetRangeMatches(RegexUtils.Tags.Entity);

            var differ = new StringDiffer();
            differ.AddSource(sourceMatches);
            differ.AddTarget(targetMatches);

            var ranges1 = differ.GetSourceDifferences().ToList<SegmentRange>();
            var ranges2 = differ.GetTargetDifferences().ToList<SegmentRange>();
            // A difference on either side is enough; both range lists go into the error so each
            // side can be highlighted.
            if (ranges1.Any() || ranges2.Any())
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Tags.DifferentEntities, unit, ranges1, ranges2);
            }
        }
    }
}
