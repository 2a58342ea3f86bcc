/*
 * Finds repeated words in the target text with a shared regex. It offers to replace each match
 * with its first captured group, and the error is fixable only when the target is editable.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class RepeatedWordsCheck : BaseCheck
    {
        private readonly bool _ignoreTags;

        public RepeatedWordsCheck(bool ignoreTags)
        {
            _ignoreTags = ignoreTags;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // With _ignoreTags set, the view that turns tags into spaces is searched; otherwise
            // the view that keeps tags is searched.
            var targetSegment = _ignoreTags ? unit.Target.Views.SpaceTags : unit.Target.Views.PreserveTags;

            var repeatedWordsMatches = RegexUtils.Text.RepeatedWords.Matches(targetSegment.Text)
                .OfType<System.Text.RegularExpressions.Match>().ToList();
            if (repeatedWordsMatches.Any())
            {

                // Match offsets are positions in the view text, so the view maps them back to
                // segment ranges.
                var ranges = repeatedWordsMatches.Select(x => targetSegment.GetRange(x.Index, x.Length)).ToList();

                // Group 1 replaces the whole match, and these replacements are paired by index
                // with the ranges.
                var newWords = repeatedWordsMatches.Select(x => x.Groups[1].Value).ToList();

                var fixer = new ReplaceTextFixer(unit.Target, ranges, newWords);

                yield return unit.Target.IsEditable ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Miscellaneous.RepeatedWords, unit, null, ranges, fixer) :
                    CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.RepeatedWords, unit, null, ranges);
            }
        }
    }
}
