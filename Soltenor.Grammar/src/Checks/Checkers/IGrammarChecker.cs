/*
 * Contract for checking one piece of text and for asking whether a language is supported.
 */
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Grammar.Checks.Checkers
{
    public interface IGrammarChecker
    {
        CheckGrammarResult Check(string word, GrammarOptions options);
        bool IsLanguageSupported(Language language);
    }
}
