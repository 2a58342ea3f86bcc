/*
 * Fills the spelling Excel template from the errors assigned to the builder. GetReportData filters
 * those errors by target language and ignored state, attaches a penalty score from the TQA
 * settings, and writes one table row per joined result with highlighted source and target text. It
 * then adds the title, the ignored header, the group name, the TQA variables and the language
 * information. CanCreate makes the report available only while spelling is activated in the
 * settings.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Spelling.Reports.Data.SpellingExcelErrors;
using Soltenor.Utilities.System;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Spelling.Reports.Builders
{
    [Export]
    [Export(typeof(IErrorReportBuilder))]
    public class SpellingReportBuilder : ErrorReportBuilder<SpellingError>
    {
        protected override string TemplateName
        {
            get { return "SpellingTemplate.xls"; }
        }

        public override string UniqueName
        {
            get { return "Spelling"; }
        }

        public override bool CanCreate()
        {
            return _appSettings.Settings.Spelling.IsActivated;
        }

        [ImportingConstructor]
        public SpellingReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils, IAppSettingsService appSettings)
            : base(reportFactory, blFileService, projectService, systemUtils, appSettings)
        {

        }

        protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
        {
            var errorsDataTable = new SpellingErrorsDataTable();

            // An error is kept when no language code is given or its file's target code matches,
            // and when ignored items are requested or it is not ignored. GroupJoin with SelectMany
            // and DefaultIfEmpty forms a left join on error kind id: an error with no penalty
            // entry gets score 0, and one matching two entries yields two rows. The final sort by
            // kind message, file and index sets the row order; because OrderBy is stable, the
            // earlier wrong-word sort only breaks ties.
            var errors = Errors.Where(error =>
                    (string.IsNullOrEmpty(languageCode) || error.File.Languages.Target.Code == languageCode) &&
                    (arguments.IncludeIgnoredItems || !error.IsIgnored))
                .OrderBy(error => error.WrongWord)
                .ThenBy(error => error.Tu.FullFileName)
                .ThenBy(error => error.Tu.Index)
                .GroupJoin(_appSettings.Settings.TQA.PenaltyScores.Value, error => error.Kind.Id, s => s.ErrorKindId,
                    (error, sg) => new { error, sg })
                .SelectMany(c => c.sg.DefaultIfEmpty(), (c, s) => new { c, s })
                .OrderBy(c => c.c.error.Kind.Message)
                .ThenBy(c => c.c.error.Tu.FullFileName)
                .ThenBy(c => c.c.error.Tu.Index)
                .Select(c => new { error = c.c.error, score = c.s == null ? 0 : c.s.PenaltyScore.Value });

            // These counts are per joined row, so an error matching two penalty entries is counted
            // twice.
            int errorsCount = 0;
            int ignoredErrorsCount = 0;

            foreach (var item in errors)
            {
                var error = item.error;
                var excelHighlighter = new ExcelHighlighter(error);
                var filePath = error.Tu.FullFileName;

                errorsDataTable.AddSpellingErrorsRow(
                    error.WrongWordInternal,
                    excelHighlighter.SourceText,
                    excelHighlighter.TargetText,
                    filePath,
                    error.Tu.Position,
                    error.Tu.Languages.Target.EnglishName,
                    error.Comment,
                    error.IsProtected.ToYesNo(),
                    error.IsIgnored,
                    item.score,
                    error.Match);

                errorsCount++;
                // For example, three rows with one ignored leave errorsCount at 3 and
                // ignoredErrorsCount at 1, and those values go into the title and header below.
                ignoredErrorsCount += error.IsIgnored ? 1 : 0;
            }

            var reportData = new ReportData();
            reportData.Tables.Add(errorsDataTable);
            reportData.Variables.Add("ErrorTitle", GetErrorTitle(errorsCount, ignoredErrorsCount));
            reportData.Variables.Add("IgnoredHeader", GetIgnoredHeader(ignoredErrorsCount));
            reportData.Variables.Add("ErrorGroupName", ErrorGroupName);

            AddTQAVariables(reportData);
            // errors is a deferred query, so enumerating it again reruns the filter, join and
            // sorts; languageName is passed through unchanged.
            reportData.Variables.Add("CommonErrorsLangs", GetLanguageInfo(errors.Select(x => x.error), languageName));

            return reportData;
        }
    }
}
