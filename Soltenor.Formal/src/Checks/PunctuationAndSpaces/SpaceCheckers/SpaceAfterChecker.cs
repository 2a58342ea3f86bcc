/*
 * Flags configured characters where RegexUtils finds no following space. The fix appends exactly
 * one ordinary space to each matched text, so a match ":" becomes ": ".
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
    internal class SpaceAfterChecker : BaseSpaceChecker
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        public SpaceAfterChecker(CheckErrorKind kind, string value, ICustomIgnoresService customIgnoresService)
            : base(kind, customIgnoresService)
        {
            _regex = RegexUtils.Spaces.GetNoSpaceAfter(value);
        }

        protected override System.Text.RegularExpressions.Regex CheckRegex => _regex;

        protected override List<string> GetReplacement(List<string> values)
        {
            return values.Select(x => x + " ").ToList();
        }
    }
}
