/*
 * Pairs a string value with a SegmentRange; both properties are set only through the constructor.
 */
using Soltenor.Core.Segments;

namespace Soltenor.Terminology.Domain
{
	public class SuggestionRange
	{
		public string Value { get; private set; }
		public SegmentRange Range { get; private set; }

		public SuggestionRange(string value, SegmentRange range)
		{
			Value = value;
			Range = range;
		}
	}
}
