// Stand-in for DevExpress.XtraSpellChecker's checker core: SpellCheckerBase (a culture and its dictionaries) and
// DictionaryHelper (finding and adding words over the checker's dictionaries).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevExpress.XtraSpellChecker
{
    public class SpellCheckerBase
    {
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public bool UseSharedDictionaries { get; set; } = true;
        public DictionaryCollection Dictionaries { get; } = new DictionaryCollection();
    }

    public class DictionaryHelper
    {
        private readonly SpellCheckerBase _spellChecker;
        private readonly DictionaryCollection _sharedDictionaries;

        public DictionaryHelper(SpellCheckerBase spellChecker, DictionaryCollection sharedDictionaries)
        {
            _spellChecker = spellChecker;
            _sharedDictionaries = sharedDictionaries ?? DictionaryCollection.Empty;
        }

        public CultureInfo Culture => _spellChecker.Culture;

        /// <summary>The checker's dictionaries, then the shared ones where the checker uses them.</summary>
        internal IEnumerable<SpellCheckerDictionaryBase> Dictionaries =>
            _spellChecker.Dictionaries.Concat(_spellChecker.UseSharedDictionaries ? _sharedDictionaries : Enumerable.Empty<SpellCheckerDictionaryBase>())
                                      .Where(d => d.Loaded);

        /// <summary>True when any dictionary knows the word.</summary>
        public bool FindWord(string word) => Dictionaries.Any(d => d.Contains(word));

        /// <summary>Adds the word to the custom dictionary, which keeps it in its file.</summary>
        public void AddWord(string word)
        {
            var custom = GetCustomDictionary() ?? throw new InvalidOperationException("The spell checker has no custom dictionary.");
            custom.AddWord(word);
        }

        public SpellCheckerCustomDictionary GetCustomDictionary() => Dictionaries.OfType<SpellCheckerCustomDictionary>().FirstOrDefault();
    }
}
