/*
 * Reports a unit whose tag-free target equals its source, unless one of several exemptions
 * applies. Those exemptions are: both sides fully locked, a single Latin letter, a math
 * expression, or text that is left with no word or digit character once untranslatable terms are
 * removed. Every hit goes through the custom ignores service, which can suppress the error or mark
 * it as auto-ignored under the rule that matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Omissions
{
  internal class TargetIdenticalToSourceCheck : BaseCheck
  {
    private readonly FormalSettings _settings;
    private readonly ICustomIgnoresService _ignores;
    /// <summary>
    /// This field is static, so each new check overwrites the list that every existing instance
    /// uses in RemoveUntranslatables.
    /// </summary>
    private static string[] _untranslatables;
    public TargetIdenticalToSourceCheck(FormalSettings settings, ICustomIgnoresService ignores)
    {
      _settings = settings;
      _ignores = ignores;
      _untranslatables = _settings.Untranslatables.UntranslatablesList.Value.Where(x => !string.IsNullOrEmpty(x)).ToArray();
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
      if (IsTargetIdenticalToSource(unit))
      {
        // Ignore rules are consulted only after the texts are found identical. An ignored result
        // produces nothing, while a mark-as-no-error result still yields the error, flagged with
        // the rule's name.
        IgnoreResult ignoreResult = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Omissions.TargetIdenticalToSource, null, null);

        if (ignoreResult.IsIgnored)
        {
          yield break;
        }

        CommonError commonError = CheckErrorFactory.CreateCommon(ErrorKind.Formal.Omissions.TargetIdenticalToSource, unit);

        if (ignoreResult.ShouldMarkAsNoError)
        {
          commonError.SetAutoIgnored(ignoreResult.MatchedRuleName);
        }

        yield return commonError;
      }
    }

    private bool IsTargetIdenticalToSource(ITranslationUnit tu)
    {
      // A locked side on its own does not exempt the unit. Only when both sides are entirely
      // locked content is the unit skipped.
      if (tu.Source.IsEntirelyLockedContent() && tu.Target.IsEntirelyLockedContent())
      {
        return false;
      }

      string source = tu.Source.Views.OmitTags.Text;
      string target = tu.Target.Views.OmitTags.Text;

      // This is an exact ordinal comparison, so a difference in case or spacing means the texts
      // are not identical.
      if (source.Equals(target))
      {
        // When the setting is on, a lone Latin letter such as "A" on both sides is accepted as is.
        if (_settings.Omissions.IgnoreSingleLatinLetter.Value && source.Length == 1 && target.Length == 1 &&
            source[0].IsLatinLetter() && target[0].IsLatinLetter())
        {
          return false;
        }

        // When the setting is on, text that the math-expression regex matches, such as a bare
        // number or formula, is exempt.
        if (_settings.Omissions.IgnoreNumbersAndMathSigns.Value && RegexUtils.Numbers.MathExpression.IsMatch(source) &&
            RegexUtils.Numbers.MathExpression.IsMatch(target))
        {
          return false;
        }

        // We haven't matched anything, but the target segment exists, so let's remove any Untranslatables and check if there's a need to continue analysing
        source = RemoveUntranslatables(source);
        target = RemoveUntranslatables(target);

        // For example, with "Node.js" configured as untranslatable, the text "Node.js!" becomes
        // "!", which has no word or digit character, so no error is raised.
        if (!RegexUtils.Text.AnyWordOrDigitCharacter.IsMatch(source) &&
            !RegexUtils.Text.AnyWordOrDigitCharacter.IsMatch(target))
        {
          return false;
        }

        return Equals(source, target);
      }

      return false;
    }

    /// <summary>
    /// Terms are removed longest first, so a longer term is taken out whole before a shorter term
    /// inside it can split it.
    /// </summary>
    private static string RemoveUntranslatables(string text)
    {
      var sb = new StringBuilder(text);

      foreach (string item in _untranslatables.OrderByDescending(x => x.Length))
      {
        sb.Replace(item, string.Empty);
      }

      return sb.ToString();
    }
  }
}
