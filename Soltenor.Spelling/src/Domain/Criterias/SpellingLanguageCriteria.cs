/*
 * Holds a language and its alphabet character sets; both properties are settable and may be left
 * null.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Domain.Criterias
{
    public class SpellingLanguageCriteria
    {
        public Language Language { get; set; }
        public List<AlphabetCharSet> Alphabet { get; set; }
    }
}
