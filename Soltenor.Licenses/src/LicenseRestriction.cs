/*
 * Wraps the granted and available language lists of a license; both are lazy, so the first read of
 * IsLsp or of either list runs the lookup, and later reads reuse that result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Soltenor.Utilities.Languages;

namespace Soltenor.Licenses
{
    [DebuggerDisplay("Lsp:{IsLsp}; Floating:{IsFloating}")]
    public sealed class LicenseRestriction
    {
        private readonly Lazy<List<Language>> _grantedLanguages;
        private readonly Lazy<List<Language>> _availableLanguages;

        public bool IsFloating { get; private set; }
        /// <summary>
        /// An empty granted list counts as LSP, which also happens when the info service fell back
        /// to the default "[]".
        /// </summary>
        public bool IsLsp => _grantedLanguages.Value.Count == 0;
        public bool CheckLanguagesCompleteness { get; private set; }
        public List<Language> GrantedLanguages => _grantedLanguages.Value;
        public List<Language> AvailableLanguages => _availableLanguages.Value;

        public LicenseRestriction(Lazy<List<Language>> grantedLanguages, Lazy<List<Language>> availableLanguages, bool isFloating, bool checkLanguagesCompleteness)
        {
            IsFloating = isFloating;
            CheckLanguagesCompleteness = checkLanguagesCompleteness;
            _grantedLanguages = grantedLanguages;
            _availableLanguages = availableLanguages;
        }

        /// <summary>
        /// Unresolved always passes, even when the available list is empty.
        /// </summary>
        public bool IsLanguageAvailable(Language language) => language.Equals(Language.Unresolved) || AvailableLanguages.Contains(language);
    }
}
