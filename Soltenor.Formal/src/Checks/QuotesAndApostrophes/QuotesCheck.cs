/*
 * Checks quotation marks in the target's tag-free text. Marks that are neither configured quotes
 * nor apostrophes are reported, with a replacement fixer where possible, and configured quotes
 * whose opening and closing order does not balance are reported as unmatched. First,
 * ResolveGenuineInches uses ApplyRole and GetQuoteRole to track quote nesting depth and decide
 * which inch-mark candidates really are inches; quote matches inside those inches are left out of
 * every later step. Pairing goes through OrderHelper with views keyed by each pair's opening
 * character, and the indexes it returns map back to the matched marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Algorithms.OrderValidation;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.QuotesAndApostrophes
{
	internal class QuotesCheck : BaseCheck
	{
		private readonly System.Collections.ObjectModel.ObservableCollection<Quotes> _availableQuotes;
		private readonly System.Collections.ObjectModel.ObservableCollection<Char> _apostrophes;
		private readonly OrderHelper _orderHelper;
        /// <summary>
        /// Every character that may act as a quote, configured or not; matches outside the
        /// configured quotes and apostrophes become the invalid ones.
        /// </summary>
        private static readonly List<Char> _possibleQuotes = Characters.Quotes.Union(Characters.ApostrophesThatCanBeQuotes).ToList();
        private static readonly Regex _possibleQuotesRegex = RegexUtils.Characters.GetPossibleCharactersRegex(_possibleQuotes, false);
        /// <summary>
        /// Used only to track nesting depth while deciding whether inch candidates close an open
        /// quote.
        /// </summary>
        private static readonly Regex _doubleQuotesRegex = new Regex("[\"«»“”„「」『』]", RegexOptions.Compiled);

        // Role of a quote character in the unit (opening / closing / symmetric)
        private const int RoleSymmetric = 0;     // opens or closes depending on the current depth
        private const int RoleOpening = 1;       // increases the nesting depth
        private const int RoleClosing = -1;      // decreases the nesting depth
        private const int RoleIgnore = 2;        // not part of a quoting pair

        public QuotesCheck(CultureSpecificSettings settings)
		{
			this._availableQuotes = settings.QuotesApostrophes.Quotes.Value;
			this._apostrophes = settings.QuotesApostrophes.Apostrophes.Value;
			this._orderHelper = new OrderHelper();
		}

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // All match offsets below are into this view's text and are turned into ranges with
            // view.GetRange.
            var view = unit.Target.Views.OmitTags;

            var inchCandidates = RegexUtils.Characters.Inches.Matches(view.Text)
                .OfType<Match>()
                .ToList();
            var inches = ResolveGenuineInches(view.Text, inchCandidates);

            // Matches for which IsSubMatch reports a genuine inch are dropped, so an inch mark is
            // reported neither as invalid nor as unmatched.
            var possibleQuotesMatches = _possibleQuotesRegex.Matches(view.Text)
                .OfType<Match>()
                .Where(x => inches.All(i => !x.IsSubMatch(i)))
                .ToList();

            // A mark is valid when it is the opener or closer of any configured pair, or a
            // configured apostrophe.
            var validQuotesRanges = possibleQuotesMatches.Where(x => _availableQuotes.Any(q => q.Initial == x.Value[0] || q.Final == x.Value[0]) || _apostrophes.Contains(x.Value[0])).ToList();

            var invalidQuotesMatches = possibleQuotesMatches
                .Except(validQuotesRanges)
                .ToList();

            if (invalidQuotesMatches.Any())
            {
                // A single invalid mark that neither the final nor the initial quote regex
                // recognises gets a plain error with no fixer; every other case offers
                // replacements.
                if (invalidQuotesMatches.Count == 1 &&
                    !RegexUtils.Characters.FinalQuotesRegex.IsMatch(invalidQuotesMatches[0].Value) &&
                    !RegexUtils.Characters.InitialQuotesRegex.IsMatch(invalidQuotesMatches[0].Value))
                {
                    var invalidQuotesRanges = invalidQuotesMatches.Select(x => view.GetRange(x.Index, x.Length)).ToList();
                    yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.QuotesAndApostrophes.InvalidQuotationMark, unit, null, invalidQuotesRanges);
                }
                else
                {
                    var invalidQuotesRanges = invalidQuotesMatches.Select(x => view.GetRange(x.Index, x.Length)).ToList();
                    // Each invalid mark is replaced by the first configured pair's closer when
                    // IsFinalQuote says it closes, and otherwise by its opener, which requires at
                    // least one configured pair.
                    var invalidQuotesFixResults = invalidQuotesMatches
                        .Select(x => {
                            if (!IsFinalQuote(x, view))
                            {
                                return _availableQuotes[0].Initial.ToString();
                            }

                            return _availableQuotes[0].Final.ToString();
                        })
                        .ToList();
                    var fixer = new ReplaceTextFixer(unit.Target, invalidQuotesRanges, invalidQuotesFixResults);
                    // A fixer is attached only when the target can be edited.
                    yield return unit.Target.IsEditable ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.QuotesAndApostrophes.InvalidQuotationMark, unit, null, invalidQuotesRanges, fixer) : CheckErrorFactory.CreateCommon(ErrorKind.Formal.QuotesAndApostrophes.InvalidQuotationMark, unit, null, invalidQuotesRanges);
                }
            }

            // Keeps only marks that belong to a configured pair, so apostrophes that are not also
            // quotes stay out of order validation.
            var pairedQuotes = validQuotesRanges.Where(qr => _availableQuotes.Any(x => x.Initial.ToString() == qr.Value || x.Final.ToString() == qr.Value)).ToList();
            // The key is the opener of the first pair containing the mark; for a pair whose opener
            // and closer are the same character, both flags are true. The null filter removes
            // nothing because pairedQuotes already guarantees a pair, so indexes stay aligned.
            var orderViews = pairedQuotes.Select(qr => new {qr, q = _availableQuotes.FirstOrDefault(x => x.Initial.ToString() == qr.Value || x.Final.ToString() == qr.Value)})
                .Where(a => a.q != null)
                .Select(a => new {a, isInitial = a.qr.Value == a.q.Initial.ToString()})
                .Select(a => new {a, isFinal = a.a.qr.Value == a.a.q.Final.ToString() })
                .Select(a => new OrderView(a.a.a.q.Initial.ToString(), a.a.isInitial, a.isFinal)).ToList();

			var invalidIndexes = this._orderHelper.GetInvalidOrder(orderViews.ToList());

			if (invalidIndexes.Any())
			{
                // The indexes point into orderViews, which line up with pairedQuotes.
                var invalidQuotesRanges = pairedQuotes.Where((x, i) => invalidIndexes.Contains(i)).Select(x => view.GetRange(x.Index, x.Length)).ToList();
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.QuotesAndApostrophes.UnmatchedQuotationMark, unit, null, invalidQuotesRanges);
			}
		}

        /// <summary>
        /// Resolves which double quote candidates are genuine inches, based on the unit as a whole.
        /// When the other double quotes leave quotes open, candidates that close them are treated
        /// as quotation marks; the remaining candidates are genuine inches.
        /// </summary>
        private List<Match> ResolveGenuineInches(string text, List<Match> inchCandidates)
        {
            if (inchCandidates.Count == 0)
            {
                return inchCandidates;
            }

            // A double quote counts as a candidate only when its index equals a candidate match's
            // start.
            var inchIndexes = new HashSet<int>(inchCandidates.Select(i => i.Index));

            var allDoubleQuotes = _doubleQuotesRegex.Matches(text).OfType<Match>().ToList();

            // First pass: the depth left open by the non-candidate double quotes alone; for "a" "b
            // it ends at 1.
            int depth = 0;
            foreach (var quote in allDoubleQuotes)
            {
                if (!inchIndexes.Contains(quote.Index))
                {
                    depth = ApplyRole(depth, quote.Value[0]);
                }
            }

            if (depth <= 0)
            {
                // No quote is left open, so every inch candidate is a genuine inch.
                return inchCandidates;
            }

            // The second pass walks the same quotes in order. A candidate met while a quote is
            // open, and before depth candidates have been used up, closes that quote and is not an
            // inch. If the candidate begins at the mark, in “a 5" board it closes “ and no inch
            // remains, while in 5" and “x it comes first and stays an inch.
            var genuineInches = new List<Match>();
            int simulatedDepth = 0;
            int remaining = depth;
            foreach (var quote in allDoubleQuotes)
            {
                if (inchIndexes.Contains(quote.Index))
                {
                    if (simulatedDepth > 0 && remaining > 0)
                    {
                        simulatedDepth--;
                        remaining--;
                    }
                    else
                    {
                        genuineInches.Add(quote);
                    }
                }
                else
                {
                    simulatedDepth = ApplyRole(simulatedDepth, quote.Value[0]);
                }
            }

            return genuineInches;
        }

        /// <summary>
        /// Depth never drops below zero: a closer at depth 0 is ignored, and a symmetric mark
        /// closes when something is open and opens otherwise, so "x" goes to 1 and then back to 0.
        /// </summary>
        private int ApplyRole(int depth, char ch)
        {
            switch (GetQuoteRole(ch))
            {
                case RoleOpening:
                    return depth + 1;
                case RoleClosing:
                    return depth > 0 ? depth - 1 : depth;
                case RoleSymmetric:
                    return depth > 0 ? depth - 1 : depth + 1;
                default:
                    return depth;
            }
        }

        /// <summary>
        /// Returns the role of the given character in the unit, based on the configured culture quotes.
        /// A character used as both opening and closing quote stays symmetric.
        /// </summary>
        private int GetQuoteRole(char ch)
        {
            // The straight double quote is symmetric whatever the configuration says.
            if (ch == '"')
            {
                return RoleSymmetric;
            }

            var isInitial = _availableQuotes.Any(q => q.Initial == ch);
            var isFinal = _availableQuotes.Any(q => q.Final == ch);

            if (isInitial && isFinal)
            {
                return RoleSymmetric;
            }

            if (isInitial)
            {
                return RoleOpening;
            }

            if (isFinal)
            {
                return RoleClosing;
            }

            // Characters in no configured pair fall back to their Unicode category, so « (initial
            // quote punctuation) opens, 」 (close punctuation) closes, and anything else is
            // ignored.
            switch (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(ch))
            {
                case System.Globalization.UnicodeCategory.OpenPunctuation:
                case System.Globalization.UnicodeCategory.InitialQuotePunctuation:
                    return RoleOpening;
                case System.Globalization.UnicodeCategory.ClosePunctuation:
                case System.Globalization.UnicodeCategory.FinalQuotePunctuation:
                    return RoleClosing;
                default:
                    return RoleIgnore;
            }
        }

        /// <summary>
        /// Decides whether a quote character that is not part of a quoting pair is a final one.
        /// An explicit closing quote, a quote at the end of the text, or a quote followed by a non-word character is final.
        /// Quotes in any other position are treated as initial ones.
        /// </summary>
        private static bool IsFinalQuote(Match match, ISegmentView view)
        {
            if (RegexUtils.Characters.FinalQuotesRegex.IsMatch(match.Value))
            {
                return true;
            }

            // The end-of-text test short-circuits, so Substring is never called past the end.
            // Otherwise \b on a one-character string matches only when that character is a word
            // character: a mark followed by a space is final, while a mark followed by a letter is
            // initial.
            return match.Index + match.Length == view.Text.Length || !Regex.IsMatch(view.Text.Substring(match.Index + match.Length, 1), @"\b");
        }
    }
}
