/*
 * Settable options for spell checking: engine type, whether suggestions are generated, a set of
 * independent ignore switches, the untranslatable words, the language and its alphabet character
 * sets. Nothing here validates or links the values, so IgnoreUntranslatables and the
 * Untranslatables list are set separately.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Domain
{
    public class SpellingOptions
    {
        public SpellingEngineType EngineType { get; set; }       

        public bool ShouldGenerateSuggestions { get; set; }

        public bool IgnoreWithNumbers { get; set; }
        public bool IgnoreMixedCase { get; set; }
        public bool IgnoreUpperCase { get; set; }
        public bool IgnoreUpperCaseIfFoundInSource { get; set; }
        public bool IgnoreUntranslatables { get; set; }
        public bool IgnoreIfFoundInSource { get; set; }
        public bool IgnoreOneLetterWords { get; set; }

        public List<string> Untranslatables { get; set; }
        public Language Language { get; set; }

        public List<AlphabetCharSet> Alphabet { get; set; }
    }
}
