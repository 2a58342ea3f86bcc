using System.Collections.Generic;

namespace Soltenor.Grammar.Domain
{
    /// <summary>
    /// The engine's answer for one text. The suggestion list is handed over as it is, so the check
    /// can take entries out of it while grouping them.
    /// </summary>
    public class CheckGrammarResult
    {
        public CheckGrammarResult(bool isCorrect, List<GrammarSuggestion> suggestions)
        {
            IsCorrect = isCorrect;
            Suggestions = suggestions;
        }

        public bool IsCorrect { get; private set; }
        public List<GrammarSuggestion> Suggestions { get; private set; }
    }
}
