/*
 * Searches a segment view and returns the ranges found as a list of SegmentRange.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers
{
	public interface ISearcher
	{
		List<SegmentRange> Search(ISegmentView view);
	}
}
