/*
 * Finds where a phrase occurs in a text by comparing word tokens rather than raw characters. Both
 * strings are tokenized by ITokenizationService with the same space handling.
 * TokenizedTextSearcher then finds runs of text tokens that match the search tokens, and each
 * match is turned back into a character position. The view overload converts those positions into
 * segment ranges of the view.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Texts;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Core.Services
{
    [Export(typeof(ITokenizedSearchService))]
    internal class TokenizedSearchService : ITokenizedSearchService
    {
        private readonly ITokenizationService _tokenizationService;

        [ImportingConstructor]
        public TokenizedSearchService(ITokenizationService tokenizationService, IEventBus eventBus)
        {            
            _tokenizationService = tokenizationService;
        }

        public List<SegmentRange> FindText(ISegmentView view, string textToFind, bool normalizedSpaces = false)
        {
            return FindText(view.Text, view.SegmentLanguage, textToFind, view.SegmentLanguage, normalizedSpaces)
                .Select(t => view.GetRange(t.Index, t.Length)).ToList();
        }

        public List<TextToken> FindText(List<TextToken> textTokens, Language textLanguage, List<TextToken> toFindTokens, Language toFindLanguage, bool normalizedSpaces = false)
        {
            // Works on input that is already tokenized, so no tokenization or space normalization
            // happens here.
            return TextTokens(textTokens, toFindTokens);
        }

        public List<TextToken> FindText(string fullText, Language textLanguage, string textToFind, Language toFindLanguage, bool normalizedSpaces = false)
        {
            List<TextToken> textTokens = _tokenizationService.Tokenize(textLanguage, fullText, normalizedSpaces);
            List<TextToken> toFindTokens = _tokenizationService.Tokenize(toFindLanguage, textToFind, normalizedSpaces);

            return TextTokens(textTokens, toFindTokens);
        }

        private static List<TextToken> TextTokens(List<TextToken> textTokens, List<TextToken> toFindTokens)
        {
            // Each occurrence's Index is a position in textTokens, so a match starts at that
            // token's character Index; the occurrence's Text is kept as the matched text.
            return TokenizedTextSearcher.FindSublistOccurrences(textTokens, toFindTokens)
                .Select(o => new
                {
                    o,
                    t = textTokens[o.Index]
                }).Select(a => new TextToken(a.t.Index, a.o.Text)).ToList();
        }
    }
}
