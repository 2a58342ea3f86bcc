/*
 * Builds a table of languages keyed by id, from the supported-language list matched to .NET
 * cultures, and answers lookups by id, code, English name, three-letter code and LCID. The
 * constructor runs InitializeLanguages, which adds Root and links each language to the language
 * named by its culture's parent, or to Root when none matches. Lookups that miss return
 * Language.Unresolved, not null. Most lookups pass through the private Get, which swaps a language
 * flagged IsSameWithParent for its parent unless the caller passes false. GetTopParent and
 * GetAllParents walk these parent links upward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;

namespace Soltenor.Utilities.Languages
{
    [Export(typeof (ILanguageService))]
    internal class LanguageService : ILanguageService
    {
        /// <summary>
        /// Static, so it is built once and shared by every instance. GetLanguageCode uses it to
        /// translate an upper-cased input code before it is compared with Language.Code.
        /// </summary>
        private static Dictionary<string, string> _languageCodesMap =
            LanguagesLists.GetLanguagesCodesMap();

        private Dictionary<int, Language> _languages;

        public LanguageService()
        {
            InitializeLanguages();
        }

        public IEnumerable<Language> GetAll(bool excludeSameWithParent = true)
        {
            return excludeSameWithParent
                ? _languages.Values.Where(x => !x.IsSameWithParent)
                : _languages.Values;
        }

        public Language Get(int id, bool returnParentIfTheSame = true)
        {
            Language language;
            _languages.TryGetValue(id, out language);

            return Get(language ?? Language.Unresolved, returnParentIfTheSame);
        }

        public Language Get(string code, bool returnParentIfTheSame = true)
        {
            // A null code throws NullReferenceException here. Input is upper-cased, then mapped,
            // so matching is case-insensitive on the caller's side.
            var convertedCode = GetLanguageCode(code.ToUpperInvariant());

            // The first language whose Code matches exactly wins if several share a code.
            return Get(_languages.Values.FirstOrDefault(x => x.Code == convertedCode)
                       ?? Language.Unresolved,
                returnParentIfTheSame);
        }

        public Language GetByEnglishName(string fullName, bool returnParentIfTheSame = true)
        {
            return Get(_languages.Values.FirstOrDefault(x => x.EnglishName == fullName)
                       ?? Language.Unresolved, returnParentIfTheSame);
        }

        public Language GetByThreeLeterCode(string code)
        {
            // Always resolves IsSameWithParent languages to their parent; there is no option to
            // turn this off.
            return Get(_languages.Values.FirstOrDefault(x => x.ThreeLetterCode == code.ToUpperInvariant())
                       ?? Language.Unresolved, true);
        }

        public Language GetByPrimaryLanguageId(int lcid, bool returnParentIfTheSame = true)
        {
            var res = Get(lcid, returnParentIfTheSame);

            if (res.Id != Language.Unresolved.Id)
                return res;

            // Keeps the low 10 bits of the LCID, the primary language id. For example, 0x0809
            // masks to 0x0009, so an unknown regional id falls back to its base language.
            var phrimaryBitOnly = lcid & 0x3ff;
            res = Get(phrimaryBitOnly, returnParentIfTheSame);

            return res;
        }

        public IEnumerable<Language> GetChildren(Language language)
        {
            return _languages.Values.Where(x => x.Parent.Id == language.Id);
        }

        public Language GetSameChild(Language language)
        {
            // SingleOrDefault throws InvalidOperationException if more than one child is flagged
            // IsSameWithParent.
            return GetChildren(language).SingleOrDefault(x => x.IsSameWithParent) ??
                   Language.Unresolved;
        }

        public Language GetTopParent(Language language)
        {
            var lang = language;

            // Ends only when it reaches a language whose Parent equals Root, so it depends on
            // every parent chain reaching such a language.
            while (true)
            {
                if (lang.Parent.Equals(Language.Root))
                    return lang;

                lang = lang.Parent;
            }
        }

        public IEnumerable<Language> GetAllParents(Language language)
        {
            var lang = language;

            // Yields the nearest parent first and excludes both the language itself and Root. It
            // also stops at a language that is its own parent.
            while (!lang.Parent.Equals(Language.Root) && !lang.Equals(lang.Parent))
            {
                yield return lang.Parent;
                lang = lang.Parent;
            }
        }

        private void InitializeLanguages()
        {
            _languages = GetLanguages();
            // Root is added so that Get(Root.Id) resolves. Dictionary.Add throws if the supported
            // list already uses Root's id.
            _languages.Add(Language.Root.Id, Language.Root);

            foreach (var lang in _languages.Values)
            {
                var code = lang.Culture.Parent.Name.ToUpperInvariant();
                var parent = Get(code);

                // A culture-parent code that matches no language leaves this language directly
                // under Root.
                lang.Parent = parent.Id == Language.Unresolved.Id
                    ? Language.Root
                    : parent;
            }
        }

        private static Language Get(Language language, bool returnParentIfTheSame)
        {
            // For example, a language flagged IsSameWithParent comes back as its Parent when
            // returnParentIfTheSame is true, and as itself otherwise.
            return returnParentIfTheSame && language.IsSameWithParent
                ? language.Parent
                : language;
        }

        private static string GetLanguageCode(string code)
        {
            // Codes absent from the map pass through unchanged.
            return !_languageCodesMap.ContainsKey(code)
                ? code
                : _languageCodesMap[code];
        }

        private Dictionary<int, Language> GetLanguages()
        {
            var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

            // Each supported entry is paired with the first culture that has the same LCID; if
            // none has it, GetCulture looks the culture up by code.
            var languages = LanguagesLists.GetSupportedLanguages().Select(
                l => new
                {
                    l,
                    c = cultures.FirstOrDefault(x => x.LCID == l.Lcid) ?? GetCulture(l)
                })
                .Select(a => new Language(a.l, a.c));

            // ToDictionary throws ArgumentException on duplicate ids, which would fail the
            // constructor.
            return languages.ToDictionary(x => x.Id, x => x);
        }

        private CultureInfo GetCulture(LangSource lang)
        {
            CultureInfo res = null;

            try
            {
                // GetCultureInfo throws for unknown names; the catch swallows that and the method
                // falls back to InvariantCulture.
                res = CultureInfo.GetCultureInfo(lang.Code);
            }
            catch
            {
                // ignored
            }

            return res ?? CultureInfo.InvariantCulture;
        }
    }
}
