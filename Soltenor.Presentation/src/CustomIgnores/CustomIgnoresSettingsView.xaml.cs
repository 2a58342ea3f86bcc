/*
 * A composition-exported settings control; the container injects its view model, which becomes the
 * DataContext for XAML bindings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Presentation.CustomIgnores
{
    [Export]
    public partial class CustomIgnoresSettingsView : UserControl
    {
        /// <summary>
        /// Setter only; bindings reach the model through DataContext instead.
        /// </summary>
        [Import]
        public CustomIgnoresSettingsViewModel ViewModel { set => this.DataContext = value; }

        public CustomIgnoresSettingsView() => this.InitializeComponent();
    }
}
