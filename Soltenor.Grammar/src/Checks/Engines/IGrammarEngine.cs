/*
 * Contract for an engine that checks text, lists its supported languages and tests one language.
 */
using System.Collections.Generic;
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Grammar.Checks.Engines
{
    public interface IGrammarEngine
    {
        CheckGrammarResult Check(string textToCheck, GrammarOptions options);

        List<Language> SupportedLanguages { get; }

        bool IsLanguageSupported(Language language);
    }
}
