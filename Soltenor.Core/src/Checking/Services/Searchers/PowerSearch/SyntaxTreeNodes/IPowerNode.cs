/*
 * A syntax-tree node that tests a segment view and returns whether it matched, giving the matched
 * ranges through the out parameter.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
	public interface IPowerNode
	{
		bool Match(ISegmentView view, out IEnumerable<SegmentRange> matchedRanges);
	}
}
