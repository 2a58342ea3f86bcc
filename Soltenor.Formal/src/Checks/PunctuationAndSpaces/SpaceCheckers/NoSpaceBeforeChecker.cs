/*
 * Flags a space before the configured characters, and the exclusion value passed in can be the
 * number sign or null. Unlike the other checkers it matches against the Original view, so tags
 * count in the text. The fix removes all leading whitespace from each matched text.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
    internal class NoSpaceBeforeChecker : BaseSpaceChecker
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        public NoSpaceBeforeChecker(CheckErrorKind kind, string value, string exclusions, ICustomIgnoresService customIgnoresService)
            : base(kind, customIgnoresService)
        {
            _regex = RegexUtils.Spaces.GetSpaceBefore(value, exclusions);
        }

        protected override System.Text.RegularExpressions.Regex CheckRegex => _regex;

        protected override List<string> GetReplacement(List<string> values)
        {
            // For example, a match " !" becomes "!".
            return values.Select(x => x.TrimStart()).ToList();
        }

        /// <summary>
        /// Uses the original view, unlike the other checkers.
        /// </summary>
        protected override ISegmentView GetCheckingView(ISegment segment)
        {
            return segment.Views.Original;
        }
    }
}
