/*
 * Flags targets that keep too many words left untranslated from the source. Both tag-free texts
 * first lose URLs, e-mail addresses, placeholders and configured untranslatable terms. The
 * detector then returns the untranslated text, which is split into words longer than one character
 * and filtered. If the number of distinct words that remain reaches the configured minimum, every
 * target token that matches one of them is highlighted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Formal.ViewModels.Settings.Panels.Untranslatables;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Omissions
{
  internal class PartiallyTranslatedCheck : BaseCheck
  {
    private readonly int _minimumCount;
    private readonly bool _ignoreWordsWithDigits;
    private readonly List<string> _untranslatablesList;
    private readonly UntranslatablesDetector _detector;
    private readonly ITokenizationService _tokenizationService;
    /// <summary>
    /// Matches double-braced placeholders such as "{{name}}" and single-braced word placeholders
    /// such as "{id}".
    /// </summary>
    private static readonly Regex PlaceholderRegex = new Regex(@"\{\{[^}]+\}\}|\{\w+\}", RegexOptions.Compiled);

    public PartiallyTranslatedCheck(FormalSettings settings, ITokenizationService tokenizationService)
    {
      _minimumCount = settings.Omissions.PartiallyTranslatedSegmentsMinimumWords.Value;
      _ignoreWordsWithDigits = settings.Omissions.IgnorePartiallyTranslatedSegmentWithDigits.Value;
      // Sorting longest first makes a long term be removed before a shorter term it contains, so
      // "Node.js" goes before "Node" can break it apart.
      _untranslatablesList = settings.Untranslatables.UntranslatablesList.Value.Where(x => !string.IsNullOrEmpty(x)).OrderByDescending(x => x.Length).ToList();
      _tokenizationService = tokenizationService;
      _detector = new UntranslatablesDetector(settings.Untranslatables, tokenizationService);
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
      // A target identical to its source is not reported by this check.
      if (unit.Source.Views.OmitTags.Text == unit.Target.Views.OmitTags.Text)
      {
        yield break;
      }

      string sourceText = unit.Source.Views.OmitTags.Text;
      string targetText = unit.Target.Views.OmitTags.Text;

      sourceText = RegexUtils.Urls.Web.Replace(sourceText, string.Empty);
      sourceText = RegexUtils.Urls.Email.Replace(sourceText, string.Empty);
      sourceText = PlaceholderRegex.Replace(sourceText, string.Empty);

      targetText = RegexUtils.Urls.Web.Replace(targetText, string.Empty);
      targetText = RegexUtils.Urls.Email.Replace(targetText, string.Empty);
      targetText = PlaceholderRegex.Replace(targetText, string.Empty);

      // This is a plain substring replace, not a whole-word one, so a term is also cut out of the
      // inside of longer words.
      foreach (string substitutableText in _untranslatablesList)
      {
        sourceText = sourceText.Replace(substitutableText, string.Empty);
        targetText = targetText.Replace(substitutableText, string.Empty);
      }
      var languageInSource = unit.Languages.Source;
      var languageInTarget = unit.Languages.Target;

      // Detected spans are split on spaces. Empty and one-character pieces are dropped, so stray
      // letters never count toward the minimum.
      var untranslatables = _detector.Detect(sourceText, languageInSource, targetText, languageInTarget)
        .SelectMany(u => RegexUtils.Characters.Spaces.Split(u.Trim())).Where(s => !string.IsNullOrWhiteSpace(s) && s.Length > 1).ToList();

      // When the raw count is already under the minimum, an empty set is used. Otherwise the words
      // are made distinct, words with digits are optionally dropped, and words without a word
      // character are dropped. For example, with a minimum of 3, "foo bar foo" gives 3 raw words
      // but only 2 distinct ones, so nothing is reported.
      var filteredUntranslatables = (untranslatables.Count >= _minimumCount
        ? new HashSet<string>(untranslatables.Distinct().Where(u =>
          (!_ignoreWordsWithDigits || !RegexUtils.Numbers.NumberWithText.IsMatch(u)) &&
          RegexUtils.Text.AnyWordCharacter.IsMatch(u)))
        : new HashSet<string>());

      if (filteredUntranslatables.Count < _minimumCount)
      {
        yield break;
      }

      // The unstripped tag-free target is tokenized so that token positions line up with the
      // view's ranges. Each occurrence becomes its own range, so the number of ranges can exceed
      // the number of distinct words.
      List<SegmentRange> foundRanges = _tokenizationService.Tokenize(unit.Languages.Target, unit.Target.Views.OmitTags.Text)
        .Where(t => filteredUntranslatables.Contains(t.Text)).Select(t => unit.Target.Views.OmitTags.GetRange(t.Index, t.Length))
        .ToList();

      if (foundRanges.Count != 0 && foundRanges.Count >= _minimumCount)
      {
        yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Omissions.PartiallyTranslatedSegment, unit, null, foundRanges);
      }
    }
  }
}
