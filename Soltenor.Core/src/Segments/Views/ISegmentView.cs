/*
 * Exposes a segment's text and language, with helpers that find ranges by regex or by a literal
 * word and return regex matches or their values. The word overload matches whole words by default
 * and has flags for normalizing spaces and removing multiple spaces. GetRange builds a range from
 * a start position, with an optional length.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Views
{
    public interface ISegmentView
    {
        string Text { get; }
        Language SegmentLanguage { get; }

        List<SegmentRange> GetRanges(Regex regex);
        List<SegmentRange> GetRanges(string word, bool wholeWord = true, bool normalizeSpaces = false, bool removeMultipleSpaces = false);
        List<SegmentRangeMatch> GetRangeMatches(Regex regex);
        SegmentRange GetRange(int start, int length);
        SegmentRange GetRange(int start);
        List<Match> GetMatches(Regex regex);
        List<string> GetMatchesValues(Regex regex);
    }
}
