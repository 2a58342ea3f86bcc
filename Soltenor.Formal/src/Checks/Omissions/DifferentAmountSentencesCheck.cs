/*
 * Finds units whose source and target have different sentence counts, working on text with tags
 * left out. Each language gets a separator regex built from its own equivalents of the separator
 * characters. Target separators that fall inside an untranslatable term are dropped before
 * counting. A side's count is its separator matches, plus one if word or digit text follows the
 * last match, with a floor of one. When the counts differ, only the side with more sentences is
 * highlighted, starting just after the separator that ends the shorter side's last sentence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Regexes;
using Soltenor.Utilities.Texts;

namespace Soltenor.Formal.Checks.Omissions
{
  internal class DifferentAmountSentencesCheck : BaseCheck
  {
    /// <summary>
    /// These characters are expanded per language by GetSeparators, so the regex also matches each
    /// language's equivalent marks.
    /// </summary>
    private const string SentencesSeparator = ".!?…";

    private readonly Regex _sourceSentencesSeparatorsRegex;
    private readonly Regex _targetSentencesSeparatorsRegex;
    private readonly UntranslatablesSettings _untranslatablesSettings;

    public DifferentAmountSentencesCheck(CheckCriteria criteria, UntranslatablesSettings untranslatablesSettings)
    {
      _sourceSentencesSeparatorsRegex = CreateSentencesRegex(criteria.Languages.Source);
      _targetSentencesSeparatorsRegex = CreateSentencesRegex(criteria.Languages.Target);
      _untranslatablesSettings = untranslatablesSettings;
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
      ISegmentView sourceView = unit.Source.Views.OmitTags;
      ISegmentView targetView = unit.Target.Views.OmitTags;
      List<Match> sourceSentencesMatches = sourceView.GetMatches(_sourceSentencesSeparatorsRegex);
      List<Match> targetSentencesMatches = targetView.GetMatches(_targetSentencesSeparatorsRegex);
      
      // Blank entries are skipped, because they would give whole-word regexes that match nearly
      // anywhere.
      IEnumerable<string> untranslatablesInTarget =
        _untranslatablesSettings.UntranslatablesList.Value.Where(x => !string.IsNullOrWhiteSpace(x));

      // The untranslatables list is read on every unit rather than once, so a change to the
      // settings object takes effect on the next unit checked.
      var matchesInUntranslatables = untranslatablesInTarget.SelectMany(u =>
        targetView.GetMatches(RegexUtils.Text.GetWholeWordRegex(u))).ToList();

      foreach (Match match in matchesInUntranslatables)
      {
        // A separator that overlaps an untranslatable match (such as the dot of "Node.js") is
        // part of the term, not the end of a sentence.
        List<Match> sentencesOverlappingUntranslatable = targetSentencesMatches.Where(s =>
          s.Index < match.Index + match.Length && s.Index + s.Length > match.Index).ToList();

        foreach (Match matchToRemove in sentencesOverlappingUntranslatable)
        {
          targetSentencesMatches.Remove(matchToRemove);
        }
      }

      // Text after the last separator, such as "Go" in "Hi. Go", counts as one more sentence.
      // Trailing spaces or punctuation alone do not.
      bool sourceHasFurtherText = HasFurtherText(sourceView, sourceSentencesMatches.LastOrDefault());
      bool targetHasFurtherText = HasFurtherText(targetView, targetSentencesMatches.LastOrDefault());

      int sourceFurtherTextIncrement = sourceHasFurtherText ? 1 : 0;
      int targetFurtherTextIncrement = targetHasFurtherText ? 1 : 0;

      // The floor of one makes text with no separators count as one sentence. For example, "Hi.
      // Go" gives 1 match plus 1 = 2, while "Hi" gives 0 plus 0, raised to 1, so the counts
      // differ.
      int sourceCount = Math.Max((sourceSentencesMatches.Count + sourceFurtherTextIncrement), 1);
      int targetCount = Math.Max((targetSentencesMatches.Count + targetFurtherTextIncrement), 1);

      if (sourceCount != targetCount)
      {
        var sourceRanges = new List<SegmentRange>();
        var targetRanges = new List<SegmentRange>();

        // Only the longer side gets a range, and the other side's list stays empty. In the example
        // above, the source is highlighted from just after its first separator.
        if (sourceCount < targetCount)
          FillRanges(targetView, targetSentencesMatches, sourceCount, targetRanges);

        else
          FillRanges(sourceView, sourceSentencesMatches, targetCount, sourceRanges);

        yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Omissions.DifferentNumberOfSentences, unit,
          sourceRanges, targetRanges);
      }
    }

    private static Regex CreateSentencesRegex(Language language)
    {
      return RegexUtils.Text.GetSentencesSeparatorsRegex(GetSeparators(language));
    }

    private static string GetSeparators(Language language)
    {
      return new string(SentencesSeparator.SelectMany(c =>
        EquivalentCharactersUtility.GetEquivalents(c, language.EnglishName)).ToArray());
    }

    private static void FillRanges(ISegmentView view, List<Match> original, int originalCount,
      List<SegmentRange> highlightedRanges)
    {
      // Sorting by index first makes element count-1 the separator that closes the shorter side's
      // last sentence. If there is no such match, the method returns without adding a range.
      Match lastMatch = original.OrderBy(m => m.Index).ElementAtOrDefault(originalCount - 1);

      if (lastMatch == null)
      {
        return;
      }

      // The start is clamped to the last character. A separator at index 9 of a 10-character text
      // gives Min(10, 9) = 9, which stays inside the text.
      int startPosition = Math.Min(lastMatch.Index + 1, view.Text.Length - 1);

      highlightedRanges.Add(view.GetRange(startPosition));
    }

    private static bool HasFurtherText(ISegmentView view, Match lastMatch)
    {
      // With no separator at all, there is no "further" text, and the floor of one in RecheckTu
      // accounts for that text instead.
      if (lastMatch == null)
      {
        return false;
      }

      int lastMatchWithLengthIndex = lastMatch.Index + lastMatch.Length;

      return view.Text.Length > lastMatchWithLengthIndex &&
             RegexUtils.Text.AnyWordOrDigitCharacter.IsMatch(view.Text.Substring(lastMatchWithLengthIndex));
    }
  }
}
