/*
 * Opens the word-forms editor and the glossary column-selection window, resolving both from the
 * service locator. ShowWordFormsEditor reuses an editor window that is already open, or creates a
 * new one bound to a freshly resolved view model. GetSelectGlossaryColumnsWindow returns a window
 * whose preview is already loaded but which has not been shown, so the caller decides how to
 * display it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Domain.Glossaries;
using Soltenor.Terminology.UIInfrastructure.Interfaces;
using Soltenor.Terminology.ViewModels.Settings;
using Soltenor.Terminology.Views.Settings;

namespace Soltenor.Terminology.UIInfrastructure.Implementations
{
	[Export(typeof(IWindowService))]
	internal class WindowService : IWindowService
	{
		public void ShowWordFormsEditor()
		{
			WordFormsEditorView editor = Application.Current.Windows.OfType<WordFormsEditorView>().SingleOrDefault();

			if (editor == null)
			{
				WordFormsEditorViewModel viewModel = ServiceLocator.Current.GetInstance<WordFormsEditorViewModel>();
				new WordFormsEditorView() { ViewModel = viewModel }.Show();
			}
			else
			{
				// A minimized editor is set back to Normal before it is activated, so it comes
				// back into view.
				if (editor.WindowState == WindowState.Minimized)
				{
					editor.WindowState = WindowState.Normal;
				}

				editor.Activate();
			}
		}

		public SelectGlossaryColumnsWindow GetSelectGlossaryColumnsWindow(
            List<string> columnsHeaders, 
            IEnumerable<IEnumerable<string>> previewItems, 
            ImportGlossaryMode mode, 
            List<GlossaryColumnsMappingModel> initialMappings = null)
		{
            SelectGlossaryColumnsWindow window = ServiceLocator.Current.GetInstance<SelectGlossaryColumnsWindow>();
            Window owner = Application.Current.MainWindow;

            // WPF throws when Owner is set to a window that has not been shown, so ownership is
            // skipped if the main window is missing or not yet loaded.
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
            }

            window.LoadPreview(columnsHeaders, previewItems, mode, initialMappings);
			return window;
		}
	}
}
