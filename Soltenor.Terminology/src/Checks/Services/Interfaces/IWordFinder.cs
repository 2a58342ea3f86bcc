/*
 * Contract for finding words in a segment view: plain ranges, optionally on word bounds, and regex
 * matches that carry their enclosing tag.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;

using Soltenor.Terminology.Domain;

namespace Soltenor.Terminology.Checks.Services.Interfaces
{
    public interface IWordFinder
    {
        IEnumerable<SegmentRange> FindRanges(ISegmentView view, string word, bool onWordBounds);

        IEnumerable<WordInTagsRange> FindWordInTagsRanges(ISegmentView view, Regex regex);
    }
}
