/*
 * Pairs a tag string with a SegmentRange; both properties are set only through the constructor.
 */
using Soltenor.Core.Segments;

namespace Soltenor.Terminology.Domain
{
	public class WordInTagsRange
	{
		public SegmentRange Range { get; private set; }
		public string Tag { get; private set; }

		public WordInTagsRange(string tag, SegmentRange range)
		{
			Tag = tag;
			Range = range;
		}
	}
}
