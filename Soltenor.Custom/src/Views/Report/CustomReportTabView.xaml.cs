/*
 * Code-behind of the custom report tab: composition imports its view model into the DataContext,
 * and the view exposes that model, its visibility and a cleanup step to the dynamic tab host.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Custom.ViewModels.Report;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Custom.Views.Report
{
    /// <summary>
    /// The user-defined checks tab: one row per match.
    /// </summary>
    [ReportTabView]
    public partial class CustomReportTabView : UserControl, IDynamicVisibilityTabView
    {
        public CustomReportTabView() => InitializeComponent();

        [Import]
        public CustomReportTabViewModel Model
        {
            get => (CustomReportTabViewModel)DataContext;
            set => DataContext = value;
        }

        public TabViewModel ViewModel => Model;

        public bool IsViewVisible => Model.IsVisible;

        /// <summary>
        /// Clearing the DataContext detaches the view model; after this, Model returns null.
        /// </summary>
        public void Cleanup() => DataContext = null;
    }
}
