/*
 * Pairs a term with the segment ranges where it was found, and a suggested word with its
 * suggestion range.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Utilities;

namespace Soltenor.Terminology.Domain.Terms
{
    public class TermRanges
    {
        public TermView Term { get; set; }

        public List<SegmentRange> Ranges { get; set; }
    }

    public class SuggestionResult
    {
        public string Word { get; set; }

        public SuggestionRange SuggestionRange { get; set; }
    }
}
