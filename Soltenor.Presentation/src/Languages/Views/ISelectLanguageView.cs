/*
 * Language-pair selection view: preset a pair, show the view, then read the chosen pair.
 */
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.Views
{
    public interface ISelectLanguageView
    {
        LanguagePair GetSelectedLanguagePair();

        void SetSelectedLanguagePair(LanguagePair languagePair);

        bool Show();
    }
}
