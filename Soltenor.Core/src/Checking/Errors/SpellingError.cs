/*
 * Represents a spelling finding on target highlights only, with the raw misspelled word and a
 * suggestion lookup that runs only when it is invoked.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Core.Checking.Errors
{
    public class SpellingError : CheckError
    {
        public Func<List<string>> GetSuggestions { get; private set; }
        public string WrongWordInternal { get; private set; }
        /// <summary>
        /// The display form is built from the lowercased raw word through UppercaseFirstLetter; the
        /// stored state uses WrongWordInternal unchanged.
        /// </summary>
        public string WrongWord => WrongWordInternal.ToLower().UppercaseFirstLetter();

        public SpellingError(ITranslationUnit tu, List<SegmentRange> targetHighlights, string word, Func<List<string>> suggestions) : base(ErrorKind.Spelling.SpellingKind, tu, null, targetHighlights)
        {
            WrongWordInternal = word;
            GetSuggestions = suggestions;
        }

        protected override ErrorState CreateState()
        {
            var state = base.CreateState();
            // Adds the raw word to the key built by the base class before the state service hashes
            // it.
            state.Word = WrongWordInternal;
            return state;
        }
    }
    
}
