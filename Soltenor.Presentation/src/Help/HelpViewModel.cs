using System.ComponentModel.Composition;
using System.Windows.Input;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Presentation.Help
{
    /// <summary>
    /// The help the program offers: the window listing its hot keys.
    /// </summary>
    [Export]
    public class HelpViewModel
    {
        [ImportingConstructor]
        public HelpViewModel(IWindowViewService windowViewService)
        {
            ShowOnlineHelpCommand = new RelayCommand(() => windowViewService.GetHotKeysWindow().Show());
        }

        public ICommand ShowOnlineHelpCommand { get; }
    }
}
