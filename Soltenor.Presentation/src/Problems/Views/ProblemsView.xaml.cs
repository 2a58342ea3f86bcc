using System.Collections.ObjectModel;
using Soltenor.Presentation.Problems.Models;

namespace Soltenor.Presentation.Problems.Views
{
    /// <summary>
    /// Shows the problems found while the checks were prepared.
    /// </summary>
    public partial class ProblemsView
    {
        public ProblemsView()
        {
            InitializeComponent();
        }

        public void SetProblems(ObservableCollection<Problem> problems)
        {
            ProblemsList.ItemsSource = problems;
        }
    }
}
