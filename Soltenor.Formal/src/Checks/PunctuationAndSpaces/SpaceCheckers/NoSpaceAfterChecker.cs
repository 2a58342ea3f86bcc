/*
 * Flags a space after the configured characters, using the regex that RegexUtils builds from the
 * characters and an optional exclusion pattern, which may be null. The fix removes all trailing
 * whitespace from each matched text.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
    internal class NoSpaceAfterChecker : BaseSpaceChecker
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        public NoSpaceAfterChecker(CheckErrorKind kind, string value, string exclusions, ICustomIgnoresService customIgnoresService)
            : base(kind, customIgnoresService)
        {
            _regex = RegexUtils.Spaces.GetSpaceAfter(value, exclusions);
        }

        protected override System.Text.RegularExpressions.Regex CheckRegex => _regex;

        protected override List<string> GetReplacement(List<string> values)
        {
            // For example, a match ". " becomes "."; a match with no trailing whitespace stays
            // unchanged.
            return values.Select(x => x.TrimEnd()).ToList();
        }
    }
}
