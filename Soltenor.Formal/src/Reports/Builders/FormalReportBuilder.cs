/*
 * Turns stored CommonError items into data for the Formal Excel report: one table row per error,
 * plus variables for the title, the ignored header, the group name, TQA and languages.
 * GetReportData filters, scores and sorts the errors, then writes the rows while counting them.
 * After that it builds the variables from those counts. The builder is offered only when the
 * Formal module is activated in settings.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Formal.Reports.Data.ExcelCommonErrors;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.Interfaces;

namespace Soltenor.Formal.Reports.Builders
{
    [Export]
    [Export(typeof(IErrorReportBuilder))]
    internal class FormalReportBuilder : ErrorReportBuilder<CommonError>
    {
        protected override string TemplateName => "FormalTemplate.xls";

        public override string UniqueName => "Common";

        public override bool CanCreate() => _appSettings.Settings.Formal.IsActivated;

        [ImportingConstructor]
        public FormalReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils, IAppSettingsService appSettings)
            : base(reportFactory, blFileService, projectService, systemUtils, appSettings) { }

        protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
        {
            var commonErrorsTable = new CommonErrorsDataTable();

            // A null or empty languageCode keeps every target language, and ignored errors stay
            // only when the arguments ask for them. GroupJoin with DefaultIfEmpty acts as a left
            // join on error kind id. An error with no penalty entry gets one row with score 0, and
            // an error whose kind has two entries appears twice. Rows are sorted by message, then
            // file name, then unit index.
            var itemsWithTqa = Errors
                .Where(error => (string.IsNullOrEmpty(languageCode) || error.File.Languages.Target.Code == languageCode) && (arguments.IncludeIgnoredItems || !error.IsIgnored))
                .GroupJoin(_appSettings.Settings.TQA.PenaltyScores.Value, error => error.Kind.Id, s => s.ErrorKindId, (error, sg) => new { error, sg })
                .SelectMany(a => a.sg.DefaultIfEmpty(), (a, s) => new { a.error, s })
                .OrderBy(a => a.error.Kind.Message)
                .ThenBy(a => a.error.Tu.FullFileName)
                .ThenBy(a => a.error.Tu.Index)
                .Select(a => new { error = a.error, score = a.s == null ? 0 : a.s.PenaltyScore.Value });

            // errorCount counts every row written, ignored ones included, while ignoredCount
            // counts only the ignored rows for the title and the header.
            int errorCount = 0;
            int ignoredCount = 0;

            foreach (var item in itemsWithTqa)
            {
                var errorExcel = new ExcelHighlighter(item.error);
                string fullFileName = item.error.Tu.FullFileName;

                commonErrorsTable.AddCommonErrorsRow(
                    item.error.Kind.Message,
                    errorExcel.SourceText,
                    errorExcel.TargetText,
                    fullFileName,
                    item.error.Tu.Position,
                    item.error.Tu.Languages.Target.EnglishName,
                    item.error.Comment,
                    item.error.IsProtected.ToYesNo(),
                    item.error.IsIgnored,
                    item.score,
                    item.error.Match);

                errorCount++;

                ignoredCount += item.error.IsIgnored ? 1 : 0;
            }

            var result = new ReportData();
            result.Tables.Add(commonErrorsTable);

            result.Variables.Add("ErrorTitle", GetErrorTitle(errorCount, ignoredCount));
            result.Variables.Add("IgnoredHeader", GetIgnoredHeader(ignoredCount));
            result.Variables.Add("ErrorGroupName", ErrorGroupName);

            AddTQAVariables(result);

            // itemsWithTqa is a deferred query, so enumerating it here runs the filter, join and
            // sort over Errors again for the language info.
            var errorsWithTqa = itemsWithTqa.Select(x => x.error);

            result.Variables.Add(
                "CommonErrorsLangs",
                GetLanguageInfo(errorsWithTqa, languageName)
            );

            return result;
        }
    }
}
