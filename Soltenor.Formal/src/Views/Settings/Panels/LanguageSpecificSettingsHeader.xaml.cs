/*
 * Code-behind for a XAML header control, with nothing beyond loading its markup.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels
{
    public partial class LanguageSpecificSettingsHeader : UserControl
    {
        public LanguageSpecificSettingsHeader()
        {
            InitializeComponent();
        }
    }
}
