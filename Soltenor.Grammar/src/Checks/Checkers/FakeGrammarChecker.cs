/*
 * Stands in for a real checker when the target language is unsupported: each check reports the
 * text correct with no suggestions, every language counts as supported, and the two strings passed
 * in are kept for the caller to show.
 */
using System.Collections.Generic;
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Grammar.Checks.Checkers
{
    class FakeGrammarChecker : IFakeGrammarChecker
    {
        private readonly string _message;
        private readonly string _description;

        public FakeGrammarChecker(string message, string description) 
        {  
            _message = message;
            _description = description;
        }


        public CheckGrammarResult Check(string word, GrammarOptions options)
        {
            return new CheckGrammarResult(true, new List<GrammarSuggestion>());
        }

        public bool IsLanguageSupported(Language language)
        {
            return true;
        }

        public string ErrorMessage => _message;

        public string ErrorDescription => _description;
    }
}
