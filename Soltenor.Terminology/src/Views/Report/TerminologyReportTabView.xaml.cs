using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Terminology.ViewModels.Report;

namespace Soltenor.Terminology.Views.Report
{
    /// <summary>
    /// The terminology tab: one row per term error, and the word forms of the selected term.
    /// </summary>
    [ReportTabView]
    public partial class TerminologyReportTabView : UserControl, IDynamicVisibilityTabView
    {
        public TerminologyReportTabView() => InitializeComponent();

        [Import]
        public TerminologyReportTabViewModel Model
        {
            get => (TerminologyReportTabViewModel)DataContext;
            set => DataContext = value;
        }

        public TabViewModel ViewModel => Model;

        public bool IsViewVisible => Model.IsVisible;

        public void Cleanup() => DataContext = null;
    }
}
