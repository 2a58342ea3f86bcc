/*
 * Code-behind for the grammar tab. It receives its view model through a MEF import and stores it
 * as the DataContext, so the Model property and the XAML bindings share one object. The tab's
 * visibility follows the model's IsVisible, and Cleanup clears the DataContext to detach the view
 * from the model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Grammar.ViewModels.Report;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Grammar.Views.Report
{
    /// <summary>
    /// The grammar tab: one row per grammar error, with its suggestions.
    /// </summary>
    [ReportTabView]
    public partial class GrammarReportTabView : UserControl, IDynamicVisibilityTabView
    {
        public GrammarReportTabView() => InitializeComponent();

        [Import]
        public GrammarReportTabViewModel Model
        {
            get => (GrammarReportTabViewModel)DataContext;
            set => DataContext = value;
        }

        public TabViewModel ViewModel => Model;

        public bool IsViewVisible => Model.IsVisible;

        public void Cleanup() => DataContext = null;
    }
}
