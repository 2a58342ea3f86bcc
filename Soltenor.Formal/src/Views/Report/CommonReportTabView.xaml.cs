using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Formal.ViewModels.Report;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Formal.Views.Report
{
    /// <summary>
    /// The formal checks tab: one row per formal error, and the fix of the selected one.
    /// </summary>
    [ReportTabView]
    public partial class CommonReportTabView : UserControl, IDynamicVisibilityTabView
    {
        public CommonReportTabView() => InitializeComponent();

        [Import]
        public CommonReportTabViewModel Model
        {
            get => (CommonReportTabViewModel)DataContext;
            set => DataContext = value;
        }

        public TabViewModel ViewModel => Model;

        public bool IsViewVisible => Model.IsVisible;

        public void Cleanup() => DataContext = null;
    }
}
