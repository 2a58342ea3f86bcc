using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
  internal class HardSpaceBeforeChecker : BaseSpaceChecker
  {
    private readonly Regex _regex;

    public HardSpaceBeforeChecker(CheckErrorKind kind, string value, ICustomIgnoresService customIgnoresService) :
      base(kind, customIgnoresService)
    {
      // Built once from the configured characters; the checker holds no other state.
      _regex = RegexUtils.Spaces.GetNoHardSpaceBefore(value);
    }

    protected override Regex CheckRegex
    {
      get { return _regex; }
    }

    protected override List<string> GetReplacement(List<string> values)
    {
      // Leading whitespace is trimmed first, so an existing ordinary space is replaced by the
      // non-breaking space instead of being kept beside it.
      return values.Select(x => "\u00A0" + x.TrimStart()).ToList();
    }
  }
}
