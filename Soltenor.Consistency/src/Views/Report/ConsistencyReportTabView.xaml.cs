/*
 * Shows the consistency report tab, with the imported view model held as the DataContext. The tab
 * host reads that model as a TabViewModel, asks it whether the tab is visible, and calls Cleanup
 * to release the binding.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Consistency.ViewModels.Report;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Consistency.Views.Report
{
    /// <summary>
    /// The inconsistencies tab: the groups found, and the segments of the selected one.
    /// </summary>
    [ReportTabView]
    public partial class ConsistencyReportTabView : UserControl, IDynamicVisibilityTabView
    {
        public ConsistencyReportTabView() => InitializeComponent();

        [Import]
        public ConsistencyReportTabViewModel Model
        {
            // After Cleanup, DataContext is null, so Model returns null and IsViewVisible must not
            // be read.
            get => (ConsistencyReportTabViewModel)DataContext;
            set => DataContext = value;
        }

        public TabViewModel ViewModel => Model;

        public bool IsViewVisible => Model.IsVisible;

        public void Cleanup() => DataContext = null;
    }
}
