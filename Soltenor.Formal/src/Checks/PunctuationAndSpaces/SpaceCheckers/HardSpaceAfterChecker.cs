/*
 * Flags the configured characters where RegexUtils finds no hard space after them. The fix strips
 * all trailing whitespace from each match and appends a single non-breaking space.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
    internal class HardSpaceAfterChecker : BaseSpaceChecker
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        public HardSpaceAfterChecker(CheckErrorKind kind, string value, ICustomIgnoresService customIgnoresService)
            : base(kind, customIgnoresService)
        {
            _regex = RegexUtils.Spaces.GetNoHardSpaceAfter(value);
        }

        protected override System.Text.RegularExpressions.Regex CheckRegex => _regex;

        protected override List<string> GetReplacement(List<string> values)
        {
            // TrimEnd also removes existing U+00A0 characters, because they count as whitespace,
            // so each result ends in exactly one.
            return values.Select(x => x.TrimEnd() + '\u00A0').ToList();
        }
    }
}
