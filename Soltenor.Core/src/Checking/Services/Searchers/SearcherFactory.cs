/*
 * Chooses between the power-syntax searcher and a regex searcher. GetRegex builds the regex from
 * the options: it escapes literal text, widens whitespace, applies the whole-word anchors and sets
 * case-insensitivity. Power-syntax patterns are parsed at construction, so parse errors surface
 * from GetSearcher.
 */
using System;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers
{
	public static class SearcherFactory
	{
		public static ISearcher GetSearcher(SearchOptions options)
		{
			if (options.PowerSyntax)
			{
				return new PowerSyntaxSearcher(options);
			}

			return new RegexSearcher(GetRegex(options));
		}

		public static Regex GetRegex(SearchOptions options)
		{
			// RegexSearcher treats the null regex as matching nothing.
			if (string.IsNullOrEmpty(options.Pattern))
			{
				return null;
			}

			// Escaping turns a b into a\ b, which the next step turns into a\s+b.
			var pattern = options.IsRegex ? options.Pattern : Regex.Escape(options.Pattern);

			// allow whitespaces between tags when searching for tags
			pattern = Regex.Replace(pattern, @"\\\s+", @"\s+");

			// With whole words set, the whitespace widening below is skipped.
			if (options.WholeWords)
			{
				pattern = string.Format(@"\b{0}\b", pattern);
			}
			else if (!options.IsRegex)
			{
				// allow differences in non-breaking spaces vs. regular spaces when matching strings without regex
				pattern = Regex.Replace(pattern, @"\s", @"\s");
			}

			var regexOptions = RegexOptions.None;
			if (!options.CaseSensitive)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			return new Regex(pattern, regexOptions);
		}
	}
}
