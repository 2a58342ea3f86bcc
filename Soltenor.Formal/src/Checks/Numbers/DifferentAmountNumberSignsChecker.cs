/*
 * Reports when the source and the target of a translation unit contain different counts of number
 * signs. The source and target use separate regexes, each built from that language's sign and its
 * space-after setting. Both are run over the tag-free views and only the counts are compared. A
 * mismatch yields at most one error, subject to the custom ignore rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers
{
    internal class DifferentAmountNumberSignsChecker : INumberSignChecker
    {
        private readonly Regex _sourceRegex;
        private readonly Regex _targetRegex;
        private readonly ICustomIgnoresService _ignores;

        public DifferentAmountNumberSignsChecker(string sourceSign, string targetSign, bool isRequiredSourceSpace, bool isRequiredTargetSpace, ICustomIgnoresService ignores)
        {
            _ignores = ignores;
            _sourceRegex = RegexUtils.Numbers.GetNumberSignRegex(sourceSign, isRequiredSourceSpace);
            _targetRegex = RegexUtils.Numbers.GetNumberSignRegex(targetSign, isRequiredTargetSpace);
        }

        /// <summary>
        /// Lazy iterator: nothing is matched until the caller enumerates the result.
        /// </summary>
        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var sourceSigns = tu.Source.Views.OmitTags.GetRanges(_sourceRegex);
            var targetSigns = tu.Target.Views.OmitTags.GetRanges(_targetRegex);

            // Only the counts are compared, so source "№ 1, № 2" against target "№ 1" gives 2 vs 1
            // and one error covering all three ranges.
            if (sourceSigns.Count != targetSigns.Count)
            {
                // FirstOrDefault hands the ignore service a null range for a side with no matches,
                // for example a target that has no signs at all.
                var ignoreResult = _ignores.ShouldBeIgnored(tu, ErrorKind.Formal.Numbers.DifferentNumberSignsAmount, sourceSigns.FirstOrDefault(), targetSigns.FirstOrDefault());

                if (!ignoreResult.IsIgnored)
                {
                    var error = CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.DifferentNumberSignsAmount, tu, sourceSigns, targetSigns);

                    // The error is still yielded, only flagged with the rule that matched, whereas
                    // IsIgnored above suppresses it completely.
                    if (ignoreResult.ShouldMarkAsNoError)
                    {
                        error.SetAutoIgnored(ignoreResult.MatchedRuleName);
                    }

                    yield return error;
                }
            }
        }
    }
}
