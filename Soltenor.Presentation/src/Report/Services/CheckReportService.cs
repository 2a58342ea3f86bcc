/*
 * Runs the active check parts over every translation unit of the loaded files on a background
 * task. Meanwhile the progress service shows determinate progress and can cancel the run. Each
 * part gets the same TaskCriteria, and its cancellation token is tested before each part starts.
 * After a run that succeeds, the error flag is refreshed from the stored TQA errors and the
 * optional callback is awaited. RunSearch refreshes that flag without running any checks.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Core.Tasks.TaskProgress.Service.Interfaces;
using Soltenor.Resources.Presentation;

namespace Soltenor.Presentation.Report
{
    [Export(typeof(ICheckReportService))]
    internal class CheckReportService : ICheckReportService
    {
        private readonly ICheckPartCreator _partCreator;
        private readonly IBlFileService _blFileService;
        private readonly IErrorStorage _errorStorage;
        private readonly IProgressService _progressService;
        private readonly IEventBus _eventBus;

        [ImportingConstructor]
        public CheckReportService(ICheckPartCreator partCreator, IBlFileService blFileService, IErrorStorage errorStorage,
            IProgressService progressService, IEventBus eventBus)
        {
            _partCreator = partCreator;
            _blFileService = blFileService;
            _errorStorage = errorStorage;
            _progressService = progressService;
            _eventBus = eventBus;
        }

        public bool AreChecksActive => _partCreator.GetParts().Any(x => x.IsActive);

        public bool AreErrorsFounded { get; private set; }

        public async Task<bool> RunChecks(Func<Task> onChecked)
        {
            var parts = _partCreator.GetParts().Where(x => x.IsActive).ToList();
            var units = _blFileService.GetLoadedFiles().SelectMany(x => x.TranslationUnits).ToList();
            // The progress total is units times active parts, so 40 units and 2 parts give 80.
            var criteria = new TaskCriteria
            {
                Progress = new EventBusProgress(_eventBus, units.Count * parts.Count, UserMessages.CheckingProgressTitle)
            };

            var checking = Task.Run(() =>
            {
                foreach (var part in parts)
                {
                    // Cancellation is only tested between parts here, so a part that has started
                    // is not stopped at this point.
                    criteria.CancellationTokenSource.Token.ThrowIfCancellationRequested();
                    part.Check(units, criteria);
                }
            });

            // On failure or cancellation the method returns early, so AreErrorsFounded keeps its
            // previous value and onChecked is not called.
            if (!await _progressService.RunProgressAsync(checking, criteria, new ProgressOptions(UserMessages.CheckingProgressTitle, ProgressType.Determinate))
                || criteria.CancellationTokenSource.IsCancellationRequested)
                return false;

            AreErrorsFounded = _errorStorage.GetForTQA().Any();
            if (onChecked != null)
                await onChecked();
            return true;
        }

        /// <summary>
        /// The search itself runs in the report's search tab; the report opens on it over the errors already stored.
        /// </summary>
        public void RunSearch()
        {
            AreErrorsFounded = _errorStorage.GetForTQA().Any();
        }
    }
}
