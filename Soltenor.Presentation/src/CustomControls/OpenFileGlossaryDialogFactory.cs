/*
 * Creates glossary import dialogs that share one filters service, resolved from the service
 * locator at class initialization; the locator must be ready before first use.
 */
using CommonServiceLocator;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Presentation.CustomControls
{
    public static class OpenFileGlossaryDialogFactory
    {
        private static readonly IDialogFiltersService _dialogFiltersService = ServiceLocator.Current.GetInstance<IDialogFiltersService>();

        public static IOpenFileGlossaryDialog Create()
        {
            return new AppCommonOpenFileDialog(_dialogFiltersService);
        }
    }
}
