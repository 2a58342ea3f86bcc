/*
 * Supplies the WPF window used to edit the user dictionary for one language.
 */
using System.Windows;
using Soltenor.Utilities.Languages;


namespace Soltenor.Spelling.Infrastructure.UI.Interfaces
{
    public interface ISpellingWindowService
    {
        Window GetUserDictionaryEditorView(Language language);
    }
}
