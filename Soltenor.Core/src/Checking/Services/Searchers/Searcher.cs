/*
 * Base for searchers, giving each instance one empty list that it returns whenever nothing
 * matches.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes;
using Soltenor.Core.Resources;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers
{
	internal abstract class Searcher : ISearcher
	{
		protected readonly List<SegmentRange> _emptyRanges = new List<SegmentRange>();

		public abstract List<SegmentRange> Search(ISegmentView view);
	}
}
