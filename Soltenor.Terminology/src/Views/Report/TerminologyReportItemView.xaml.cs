/*
 * Code-behind for the report item view; it only builds the view from its XAML markup.
 */
using System.Windows.Controls;

namespace Soltenor.Terminology.Views.Report
{
    /// <summary>
    /// Interaction logic for TerminologyReportItemView.xaml
    /// </summary>
    public partial class TerminologyReportItemView
    {
        public TerminologyReportItemView()
        {
            InitializeComponent();
        }
    }
}
