/*
 * Resolves language codes to Language instances through an ILanguageService fetched once from the
 * service locator when this class is first used, so the locator must be configured by then.
 */
using CommonServiceLocator;

namespace Soltenor.Utilities.Languages
{
    public static class LanguageResolver
    {
        private static readonly ILanguageService LanguageService = ServiceLocator.Current.GetInstance<ILanguageService>();

        public static Language Get(string code)
        {
            return LanguageService.Get(code, true);
        }

        public static LanguagePair GetPair(string source, string target)
        {
            return new LanguagePair(Get(source), Get(target));
        }
    }
}
