/*
 * Reports brackets in a unit's target whose opening and closing order does not balance, as one
 * UnmatchedBracket error listing the offending ranges. The constructor splits the bracket set into
 * opener and closer lists by position and builds one regex over all of them. RecheckTu matches
 * that regex in the target's tag-preserving view, turns each match into an OrderView through
 * GetOrderViews, and passes the list to OrderHelper; the indexes it returns select the ranges to
 * report. When the source-mismatch setting is on and the source's own brackets are already out of
 * order, the target is not judged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Algorithms.OrderValidation;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    internal class BracketsValidOrderCheck : BaseCheck
	{
		/// <summary>
		/// Opener and closer at the same index form a pair; GetOrderViews relies on this alignment
		/// to map a closer to its opener.
		/// </summary>
		private readonly List<Char> _initialBrackets;
		private readonly List<Char> _finalBrackets;
		private readonly OrderHelper _orderHelper = new OrderHelper();
		private readonly Regex _bracketsRegex;
		private readonly bool _ignoreIfSourceUnmatchedBrackets;

		public BracketsValidOrderCheck(PunctuationSettings punctuations)
		{
            this._ignoreIfSourceUnmatchedBrackets = punctuations.IgnoreIfSourceUnmatchedBrackets.Value;

            List<Char> allBrackets = Characters.Brackets.ToList();
            if (!punctuations.IgnoreInequalitySigns.Value)
			{
                // Appended together so that, given an even-length base list, '<' lands on an even
                // index and '>' on the following odd one.
                allBrackets.AddRange(new[] { '<', '>' });
            }

            // Even positions become openers and odd positions closers, so a list "()[]" yields
            // "([" and ")]", and index 1 pairs '[' with ']'.
            this._initialBrackets = allBrackets.Where((x, i) => i % 2 == 0).ToList();
            this._finalBrackets = allBrackets.Where((x, i) => i % 2 == 1).ToList();
			// An odd total leaves one opener without a closer, so construction fails here instead
			// of pairing later lookups wrongly.
			if (this._initialBrackets.Count != this._finalBrackets.Count)
			{
				throw new Exception("Brackets amount is invalid. Every initial bracket should have one final bracket");
			}

			this._bracketsRegex = RegexUtils.Characters.GetPossibleCharactersRegex(allBrackets, true);
		}

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var rangeMatches = unit.Target.Views.PreserveTags.GetRangeMatches(this._bracketsRegex);

            //check if this is a source mismatch first, if so no error should be created
            if (this._ignoreIfSourceUnmatchedBrackets && rangeMatches.Any())
			{
				var sourceRangeMatches = unit.Source.Views.PreserveTags.GetRangeMatches(this._bracketsRegex);
				var sourceOrderViews = this.GetOrderViews(sourceRangeMatches);
				var sourceInvalidOrder = this._orderHelper.GetInvalidOrder(sourceOrderViews);

				if (sourceInvalidOrder.Any())
				{
					// Emptying the target matches means no target bracket reaches the order
					// validation below.
					rangeMatches.Clear();
				}
			}

            var orderViews = this.GetOrderViews(rangeMatches);
            var invalidOrderIndexes = this._orderHelper.GetInvalidOrder(orderViews);

            if (!invalidOrderIndexes.Any())
                yield break;

            // orderViews is built one-to-one from rangeMatches with no filtering, so each returned
            // index selects the matching target range.
            var invalidTranslatedInitialBracketsRanges = rangeMatches.Where((x, i) => invalidOrderIndexes.Contains(i)).ToList<SegmentRange>();

            yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.UnmatchedBracket, unit, null, invalidTranslatedInitialBracketsRanges);
		}

		private List<OrderView> GetOrderViews(List<SegmentRangeMatch> ranges)
		{
            // A match found in the closer list becomes a closing view keyed by its opener, so ')'
            // gives key "(" with isFinal true; any other match keeps its own text as key and is
            // marked opening, so both halves of a pair share one key.
            return ranges.Select(tr => new {tr, index = this._finalBrackets.IndexOf(tr.Value[0])})
                .Select(a => new {a, isFinal = a.index >= 0})
                .Select(a => new OrderView(a.isFinal ? this._initialBrackets[a.a.index].ToString() : a.a.tr.Value, !a.isFinal, a.isFinal)).ToList();
		}
	}
}
