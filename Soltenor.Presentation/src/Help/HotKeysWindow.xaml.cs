using System.Collections;
using System.Linq;
using System.Resources;
using Soltenor.Presentation.Resources;

namespace Soltenor.Presentation.Help
{
    /// <summary>
    /// Lists the hot keys: each text of the HotKeys resources.
    /// </summary>
    public partial class HotKeysWindow
    {
        public HotKeysWindow()
        {
            InitializeComponent();
            var set = HotKeys.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
            HotKeysList.ItemsSource = set?.Cast<DictionaryEntry>().OrderBy(x => (string)x.Key).ToList();
        }
    }
}
