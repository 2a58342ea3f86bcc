/*
 * Returns every range where the given regex matches in the view. A null regex, which
 * SearcherFactory gives for an empty pattern, returns the shared empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers
{
	internal class RegexSearcher : Searcher
	{
		private readonly Regex _regex;

		public RegexSearcher(Regex regex)
		{
			_regex = regex;
		}
		
		public override List<SegmentRange> Search(ISegmentView view)
		{
			if (_regex == null)
			{
				return _emptyRanges;
			}

			return view.GetRangeMatches(_regex).OfType<SegmentRange>().ToList();
		}
	}
}
