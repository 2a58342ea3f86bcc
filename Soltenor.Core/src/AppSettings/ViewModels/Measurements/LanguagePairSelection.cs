using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    // Picks the default source and target languages for the settings page.
    public static class LanguagePairSelection
    {
        // A manual choice is kept while it exists; then a source language, the last code used, the UI language, a two-way language, any language.
        public static KindLanguage SelectSource(IReadOnlyList<KindLanguage> languages, KindLanguage manual, string lastCode, string uiLanguageCode)
        {
            // An empty or missing list gives null; otherwise a language is always returned.
            if (languages == null || languages.Count == 0) return null;
            // A source-kind language wins over the last code used and the UI language, so these
            // apply only when no source-kind language exists.
            return Keep(languages, manual)
                ?? FirstOfKind(languages, LangKind.Source)
                ?? ByCode(languages, lastCode)
                ?? ByUiLanguage(languages, uiLanguageCode)
                ?? FirstOfKind(languages, LangKind.Both)
                ?? languages[0];
        }

        // A manual choice is kept while it exists; then the first target language, the last code used unless it is the source,
        // a two-way language other than the source, any language but the source, the first language.
        public static KindLanguage SelectTarget(IReadOnlyList<KindLanguage> languages, KindLanguage manual, string lastCode, KindLanguage source)
        {
            if (languages == null || languages.Count == 0) return null;
            var kept = Keep(languages, manual);
            if (kept != null) return kept;
            var target = FirstOfKind(languages, LangKind.Target);
            if (target != null) return target;
            var last = ByCode(languages, lastCode);
            // The last code used is skipped when it is the source, so the defaults do not pick the
            // same language on both sides.
            if (last != null && !SameLanguage(last, source)) return last;
            return languages.Where(l => l.Kind == LangKind.Both && !SameLanguage(l, source)).OrderBy(l => l.LocalizedName).FirstOrDefault()
                ?? languages.FirstOrDefault(l => !SameLanguage(l, source))
                ?? languages[0];
        }

        private static KindLanguage Keep(IReadOnlyList<KindLanguage> languages, KindLanguage manual)
        {
            if (manual == null) return null;
            // The same instance is preferred; otherwise a match on both Id and Kind, so the same
            // language listed under another kind is not kept.
            return languages.FirstOrDefault(l => ReferenceEquals(l, manual))
                ?? languages.FirstOrDefault(l => l.Id == manual.Id && l.Kind == manual.Kind);
        }

        private static KindLanguage FirstOfKind(IReadOnlyList<KindLanguage> languages, LangKind kind)
        {
            // Sorted by localized name, so the pick does not depend on list order.
            return languages.Where(l => l.Kind == kind).OrderBy(l => l.LocalizedName).FirstOrDefault();
        }

        private static KindLanguage ByCode(IReadOnlyList<KindLanguage> languages, string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            return languages.FirstOrDefault(l => string.Equals(l.Code, code, System.StringComparison.OrdinalIgnoreCase));
        }

        private static KindLanguage ByUiLanguage(IReadOnlyList<KindLanguage> languages, string uiLanguageCode)
        {
            if (string.IsNullOrEmpty(uiLanguageCode)) return null;
            // Falls back to a language whose parent matches the UI code, e.g. a regional variant
            // under a UI code that names only the language.
            return ByCode(languages, uiLanguageCode)
                ?? languages.FirstOrDefault(l => l.Parent != null && string.Equals(l.Parent.Code, uiLanguageCode, System.StringComparison.OrdinalIgnoreCase));
        }

        private static bool SameLanguage(Language a, Language b)
        {
            // Languages are compared by Id; a null on either side never counts as the same.
            return a != null && b != null && a.Id == b.Id;
        }
    }
}
