/*
 * Holds a language pair together with a settable list of translation units.
 */
using System.Collections.Generic;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments
{
    public class LanguagesTranslationUnits
    {
        public LanguagePair Languages { get; set; }
        public List<ITranslationUnit> Units { get; set; }
    }
}
