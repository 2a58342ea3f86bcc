/*
 * Collects Problem items one at a time or in bulk, then shows them against a settings container.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Presentation.Problems.Models;

namespace Soltenor.Presentation.Problems.Services.Interfaces
{
    public interface IProblemsService
    {      
        void Add(Problem problem);

        void AddRange(IEnumerable<Problem> problems);

        void ShowProblems(ISettingsContainer settings);
    }
}
