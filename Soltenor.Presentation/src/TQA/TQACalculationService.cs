/*
 * Computes the translation quality score from the stored errors marked for TQA, skipping ignored
 * ones. Each error is matched by kind id to a configured penalty score and grouped per kind. The
 * penalty totals are divided by the word count of all loaded files, turned into a score by exp of
 * minus that ratio, and compared to the configured threshold. With TQA disabled, the result stays
 * 1 and "Pass".
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Presentation.TQA
{
    [Export(typeof(ITQACalculationService))]
    internal sealed class TQACalculationService : ITQACalculationService
    {
        private readonly IErrorStorage _errorStorage;
        private readonly IAppSettingsService _appSettings;
        private readonly IBlFileService _blFileService;

        [ImportingConstructor]
        public TQACalculationService(IErrorStorage errorStorage, IAppSettingsService appSettings, IBlFileService blFileService)
        {
            _errorStorage = errorStorage;
            _appSettings = appSettings;
            _blFileService = blFileService;
        }

        public TQAResult Calculate()
        {
            // Kinds with no penalty setting score 0. Each error must be a TuViewModel, or the
            // ordering cast throws.
            var groupedErrors = (from error in _errorStorage.GetForTQA().Where(x => !x.IsIgnored)
                                 join penSettings in _appSettings.Settings.TQA.PenaltyScores.Value on error.Kind.Id equals penSettings.ErrorKindId into sg
                                 from s in sg.DefaultIfEmpty()
                                 orderby error.Kind.Message, ((TuViewModel)error).Tu.FullFileName, ((TuViewModel)error).Tu.Index
                                 let es = new { Error = error, Score = s?.PenaltyScore.Value ?? 0 }
                                 group es by es.Error.Kind.Id into ges
                                 select new { ErrorKindId = ges.Key, PenaltyScore = ges.First().Score, Errors = ges.ToList() }).ToList();
            double tqa = 1;
            string tqaResult = "Pass";
            if (_appSettings.Settings.TQA.IsTQAEnabled.Value)
            {
                var numberOfWords = _blFileService.GetLoadedFiles().Sum(x => x.GetWordsCount());
                double sum = groupedErrors.Sum(x => x.PenaltyScore * x.Errors.Count) / (double)numberOfWords;
                // Example: penalty 2 on 5 errors over 1000 words gives a sum of 0.01, so tqa is
                // round(e^-0.01, 4), which is 0.99.
                tqa = Math.Round(1 / Math.Exp(sum), 4);
                // The threshold is in thousandths: a threshold of 10 passes any loss up to 0.01.
                tqaResult = 1 - tqa <= _appSettings.Settings.TQA.PassFailThreshold.Value / 1000.0 ? "Pass" : "Failed";
            }
            return new TQAResult(tqa, tqaResult);
        }
    }
}
