/*
 * Splits text into tokens for a given language, optionally with normalized spaces, and splits full
 * text into plain strings.
 */
using System.Collections.Generic;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Core.Services
{
	public interface ITokenizationService
	{
		List<TextToken> Tokenize(Language language, string text, bool normalizedSpaces = false);
		List<string> TokenizeFullText(string text);
	}
}
