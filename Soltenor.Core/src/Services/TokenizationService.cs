/*
 * Splits text into word tokens and records where each one starts in the text. When
 * normalizedSpaces is set, the text is normalized first, so offsets refer to the normalized string
 * rather than the caller's.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Messaging;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Texts;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Core.Services
{
    [Export(typeof(ITokenizationService))]
    internal class TokenizationService : ITokenizationService
    {
        [ImportingConstructor]
        public TokenizationService(IEventBus eventBus)
        {
        }

        public List<TextToken> Tokenize(Language language, string text, bool normalizedSpaces = false)
        {
            List<TextToken> tokens = new List<TextToken>();

            int searchFromIndex = 0;

            if (normalizedSpaces)
            {
                text = text.NormalizedSpaces();
            }

            foreach (string token in TextTokenizer.TokenizeWords(text))
            {
                // Each search starts after the previous token ends, so a repeated word maps
                // to its next occurrence rather than the first one again.
                searchFromIndex = text.IndexOf(token, searchFromIndex, System.StringComparison.Ordinal);

                string finalToken = token;
                finalToken = finalToken.RemoveMultipleSpaces();

                // The stored text has runs of spaces collapsed, but the length stays the original
                // token length, so the range still covers the span found in the text.
                tokens.Add(new TextToken(searchFromIndex, finalToken, token.Length));
                // In "ab ab" the first "ab" is found at 0 and the search moves to 2, so the second
                // "ab" is found at 3.
                searchFromIndex += token.Length;
            }

            return tokens;
        }

        public List<string> TokenizeFullText(string text)
        {
            return TextTokenizer.Tokenize(text);
        }
    }
}
