/*
 * Code-behind of the spelling report tab: MEF imports its view model into DataContext, and the tab
 * host reads the view model and its visibility through the dynamic-tab interface.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Spelling.ViewModels.Report;

namespace Soltenor.Spelling.Views.Report
{
    /// <summary>
    /// The spelling tab: one row per misspelled word, with its suggestions.
    /// </summary>
    [ReportTabView]
    public partial class SpellingReportTabView : UserControl, IDynamicVisibilityTabView
    {
        public SpellingReportTabView() => InitializeComponent();

        [Import]
        public SpellingReportTabViewModel Model
        {
            get => (SpellingReportTabViewModel)DataContext;
            set => DataContext = value;
        }

        public TabViewModel ViewModel => Model;

        public bool IsViewVisible => Model.IsVisible;

        /// <summary>
        /// After cleanup, Model and ViewModel return null, because DataContext is cleared.
        /// </summary>
        public void Cleanup() => DataContext = null;
    }
}
