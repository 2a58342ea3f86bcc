/*
 * Collects problems from any thread under a lock on the list. ShowProblems drains the whole batch
 * and, if it held anything, shows it in one modal problems window, so each problem is shown once
 * and later additions wait for the next call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Services.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Presentation.Problems.Services.Implementations
{
    /// <summary>
    /// Problems collected while the checks are prepared are shown once, after the run, and then forgotten.
    /// </summary>
    [Export(typeof(IProblemsService))]
    internal class ProblemsService : IProblemsService
    {
        private readonly IWindowViewService _windowViewService;
        private readonly List<Problem> _problems = new List<Problem>();

        [ImportingConstructor]
        public ProblemsService(IWindowViewService windowViewService)
        {
            _windowViewService = windowViewService;
        }

        public void Add(Problem problem)
        {
            lock (_problems) _problems.Add(problem);
        }

        public void AddRange(IEnumerable<Problem> problems)
        {
            lock (_problems) _problems.AddRange(problems);
        }

        public void ShowProblems(ISettingsContainer settings)
        {
            List<Problem> problems;
            lock (_problems)
            {
                // Copying and then clearing inside the lock lets the dialog run outside it, so
                // adders are not blocked while the window is open.
                problems = _problems.ToList();
                _problems.Clear();
            }

            // With nothing collected, no window opens.
            if (problems.Any())
                _windowViewService.GetProblemsView(new ObservableCollection<Problem>(problems)).ShowDialog();
        }
    }
}
