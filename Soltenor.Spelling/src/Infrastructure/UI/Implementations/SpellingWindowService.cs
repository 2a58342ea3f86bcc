/*
 * Builds the user dictionary editor window for a language by resolving its view model from the
 * global service locator, assigning the language, and attaching it to a new view.
 */
using System.ComponentModel.Composition;
using System.Windows;
using CommonServiceLocator;
using Soltenor.Spelling.Infrastructure.UI.Interfaces;
using Soltenor.Spelling.ViewModels.Report;
using Soltenor.Spelling.Views.Report;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Infrastructure.UI.Implementations
{
    [Export(typeof(ISpellingWindowService))]
    internal class SpellingWindowService : ISpellingWindowService
    {
        public Window GetUserDictionaryEditorView(Language language)
        {
            // Whether this returns a new or a shared instance depends on how the container
            // registers the view model.
            var viewModel = ServiceLocator.Current.GetInstance<UserDictionaryEditorViewModel>();
            viewModel.Language = language;
            return new UserDictionaryEditorView() { ViewModel = viewModel };
        }
    }
}
