/*
 * WPF user control exported through MEF as a search tab view, whose view model arrives by property
 * import and is stored as its DataContext.
 */
using System.Windows.Controls;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Search.ViewModels;
using Composition = System.ComponentModel.Composition;

namespace Soltenor.Presentation.Search
{
    [Composition.Export]
    public partial class SearchView : UserControl, IBaseTabView
    {
        public SearchView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this import after the constructor runs, so InitializeComponent runs before the
        /// DataContext is assigned.
        /// </summary>
        [Composition.Import]
        private SearchViewModel ViewModel
        {
            get => (SearchViewModel) DataContext;
            set => DataContext = value;
        }

        public bool IsViewVisible => true;

        public void Cleanup()
        {
        }
    }
}
