/*
 * Wraps a CultureInfo as a language with a numeric Id, a code, English and localized display
 * names, and a parent link. Parents form a chain ending at the shared Root instance, since an
 * unset parent reads as Root; IsDerivedFrom and GetBeforeRootParent walk that chain upward.
 * Equality and hashing use Id alone, so instances built by different constructors are equal when
 * their ids match.
 */
using System;
using System.Globalization;

namespace Soltenor.Utilities.Languages
{
    [global::System.Diagnostics.DebuggerDisplay("{EnglishName} ({Code})")]
    public class Language
    {
        private const int MaximumLanguagesInHierarchy = 10;
        private const int RootId = 0;
        private const int UnresolvedId = 127;
        private const string UnresolvedLanguageName = "Unresolved";
        private const string RootLanguageName = "Default";
        private const string RootLanguageCode = "ROOT";

        /// <summary>
        /// Root is its own parent through the fallback in Parent, and is declared first so it
        /// exists when Unresolved is given it as parent.
        /// </summary>
        public static Language Root = new Language(RootId, CultureInfo.InvariantCulture);
        public static Language Unresolved = new Language(UnresolvedId, CultureInfo.InvariantCulture) { Parent = Root };

        private Language _parent;

        public int Id { get; private set; }
        public CultureInfo Culture { get; private set; }
        public Language Parent
        {
            get { return _parent ?? Root; }
            set { _parent = value; }
        }
        public string EnglishName { get; private set; }
        public string LocalizedName { get; private set; }
        public string Code { get; set; }
        public bool IsRightToLeft { get { return Culture.TextInfo.IsRightToLeft; } }
        public string ThreeLetterCode { get; private set; }

        public Language(LangSource lang, CultureInfo culture)
        {
            Culture = culture;
            Id = lang.Lcid;
            Code = lang.Code;
            ThreeLetterCode = lang.ThreeLetterCode;
            EnglishName = lang.Name;
            // Must follow the EnglishName assignment, because the localized name falls back to it;
            // Parent stays unset and so reads as Root.
            LocalizedName = GetLocalizedName();
        }

        public Language(int id, CultureInfo culture)
        {
            Culture = culture;
            Id = id;
            // For example, a culture named "de-CH" yields the code "DE-CH".
            Code = Id == RootId ? RootLanguageCode : culture.Name.ToUpper();
            EnglishName = GetEnglishName();
            LocalizedName = GetLocalizedName();
        }

        public Language(Language language)
        {
            if (language == null)
            {
                throw new ArgumentNullException("language");
            }

            Culture = language.Culture;
            Id = language.Id;
            // Code is rebuilt from the culture name rather than copied, and Parent copies the
            // resolved value, so an unset parent becomes an explicit Root.
            Code = language.Culture.Name.ToUpper();
            EnglishName = language.EnglishName;
            LocalizedName = language.LocalizedName;
            Parent = language.Parent;
        }

        /// <summary>
        /// Checks strict ancestors only and stops before Root: for DE-CH → DE → Root,
        /// DE-CH.IsDerivedFrom(DE) is true, but DE.IsDerivedFrom(DE) and any test against Root are
        /// false.
        /// </summary>
        public bool IsDerivedFrom(Language parent)
        {
            var lang = this;
            while (lang.Parent.Id != RootId)
            {
                lang = lang.Parent;
                if (lang.Id == parent.Id)
                {
                    return true;
                }
            }
            return false;
        }

        private string GetEnglishName()
        {
            switch (Id)
            {
                case RootId:
                    return RootLanguageName;

                case UnresolvedId:
                    return UnresolvedLanguageName;

                default:
                    return Culture.EnglishName;
            }
        }

        private string GetLocalizedName()
        {
            var languageName = LocalizedLanguageNameHelper.GetLocalizedName(Id);
            if (!string.IsNullOrWhiteSpace(languageName))
            {
                return languageName;
            }
            return EnglishName;
        }

        /// <summary>
        /// Returns the topmost ancestor below Root, or this instance when it is Root or a direct
        /// child of Root; for DE-CH → DE → Root it returns DE. An eleventh step up throws, stopping
        /// a cyclic chain from looping forever.
        /// </summary>
        public Language GetBeforeRootParent()
        {
            var i = 0;
            var language = this;
            while (language.Id != Root.Id && language.Parent.Id != Root.Id)
            {
                language = language.Parent;
                i++;
                if (i > MaximumLanguagesInHierarchy)
                {
                    throw new InvalidOperationException("Infinitie loop in language");
                }
            }
            return language;
        }

        public bool IsSameWithParent
        {
            get
            {
                // Case-sensitive: "DE-DE" is true, while "DE-AT" and "SR-LATN-RS" are false.
                var codes = Code.Split('-');
                return codes.Length == 2 && codes[0] == codes[1];
            }
        }

        public NumberFormatInfo GetNumberFormat(string decimalSeparator, string groupSeparator)
        {
            // The clone is writable and leaves the culture's shared format untouched; NUL
            // characters are stripped from the group separator, so a NUL-only separator becomes
            // empty.
            var result = (NumberFormatInfo)Culture.NumberFormat.Clone();
            result.NumberDecimalSeparator = decimalSeparator;
            result.NumberGroupSeparator = groupSeparator.Replace("\0", string.Empty);
            return result;
        }

        public override bool Equals(object obj)
        {
            var language = obj as Language;
            return language != null && language.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
