/*
 * Space checker that looks for the given value when no space comes before it. The value is turned
 * into the search regex once, in the constructor. The suggested replacement puts one ordinary
 * space in front of each found value without trimming it, so ":" becomes " :".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
  internal class SpaceBeforeChecker : BaseSpaceChecker
  {
    private readonly Regex _regex;

    public SpaceBeforeChecker(CheckErrorKind kind, string value, ICustomIgnoresService customIgnoresService) : base(
      kind, customIgnoresService)
    {
      _regex = RegexUtils.Spaces.GetNoSpaceBefore(value);
    }

    protected override Regex CheckRegex
    {
      get { return _regex; }
    }

    protected override List<string> GetReplacement(List<string> values)
    {
      return values.Select(x => @" " + x).ToList();
    }
  }
}
