/*
 * Finds text by tokens at three levels: within a segment view, returning ranges; within a full
 * string, returning tokens; and within text that is already tokenized. The string and token
 * overloads take separate languages for the searched text and the text to find. Every overload has
 * an optional normalizedSpaces flag that defaults to false.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Core.Services
{
    public interface ITokenizedSearchService
    {
        List<SegmentRange> FindText(ISegmentView view, string textToFind, bool normalizedSpaces = false);
        List<TextToken> FindText(string fullText, Language textLanguage, string textToFind, Language toFindLanguage, bool normalizedSpaces = false);
        List<TextToken> FindText(List<TextToken> textTokens, Language textLanguage, List<TextToken> toFindTokens, Language toFindLanguage, bool normalizedSpaces = false);
    }
}
