using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch
{
	internal class PowerSyntaxSearcher : Searcher
	{
		private readonly IPowerNode _rootNode;
		private readonly bool _empty;

		public PowerSyntaxSearcher(SearchOptions options)
		{
			// Whitespace-only patterns count as empty and are never parsed, so they cannot throw a
			// parse error.
			_empty = string.IsNullOrWhiteSpace(options.Pattern);
			if (!_empty)
			{
				_rootNode = PowerParser.Parse(options);
			}
		}

		public override List<Segments.SegmentRange> Search(ISegmentView view)
		{
			if (_empty)
			{
				return _emptyRanges;
			}

			IEnumerable<Segments.SegmentRange> matchedRanges;

			if (!_rootNode.Match(view, out matchedRanges))
			{
				return _emptyRanges;
			}

			// If the search pattern is non-empty but consists only of operators
			// e.g. matching special characters && NOT(macronnon spaceform),
			// don't return an empty set of matched ranges,
			// but rather an entire view range

			return matchedRanges
				.DefaultIfEmpty(view.GetRange(0, view.Text.Length)).ToList();
		}
	}
}
