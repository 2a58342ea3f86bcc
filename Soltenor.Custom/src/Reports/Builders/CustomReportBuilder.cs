/*
 * Builds the Excel report data for custom-check errors. It filters the errors by target language
 * and ignored state, attaches a TQA penalty score for each error kind, and sorts the result. It
 * then fills one data table along with title, header and language variables. The class is exported
 * both as itself and as IErrorReportBuilder. CanCreate allows a report only while the custom
 * checks setting is activated.
 */
namespace Soltenor.Custom.Reports.Builders
{
    using Core.AppSettings.Interfaces;
    using Core.AppSettings.SpecificSettings.TQA;
    using Core.Checking.Errors;
    using Core.Data.Files.Services.Interfaces;
    using Data.ExcelCommonErrors;
    using global::Soltenor.Presentation.Domain.Reports;
    using global::Soltenor.Presentation.Projects.Services.Interfaces;
    using global::Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
    using global::Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
    using global::Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Utilities.Extensions;
    using Utilities.System;

    [Export]
    [Export(typeof(IErrorReportBuilder))]
    public class CustomReportBuilder : ErrorReportBuilder<CustomError>
    {
        protected override string TemplateName => "CustomTemplate.xls";

        public override string UniqueName => "Custom";

        public override bool CanCreate()
        {
            return this._appSettings.Settings.Custom.IsActivated;
        }

        [ImportingConstructor]
        public CustomReportBuilder(
            IReportFactory reportFactory,
            IBlFileService blFileService,
            IProjectService projectService,
            ISystemUtils systemUtils,
            IAppSettingsService appSettings)
            : base(reportFactory,
                   blFileService,
                   projectService,
                   systemUtils,
                   appSettings)
        {
        }

        protected override ReportData GetReportData(
            ReportArguments arguments,
            string languageCode = null,
            string languageName = null)
        {
            CustomErrorsDataTable commonErrorsDataTable = new CustomErrorsDataTable();

            int errorCount = 0;
            int ignoreCount = 0;

            // An empty or null languageCode keeps errors of every target language, and ignored
            // errors stay only when IncludeIgnoredItems is set. GroupJoin plus DefaultIfEmpty
            // makes a left join on the error kind id. An error whose kind has no penalty entry
            // therefore still appears once, with score 0. If two penalty entries share one kind
            // id, that error appears twice. Rows are then ordered by message, then by file name,
            // then by unit index.
            var errors = this.Errors
                             .Where(
                                 error => (
                                              string.IsNullOrEmpty(languageCode) ||
                                              error.File.Languages.Target.Code == languageCode
                                          ) &&
                                          (
                                              arguments.IncludeIgnoredItems ||
                                              !error.IsIgnored
                                          )
                             )
                             .GroupJoin(
                                 this._appSettings.Settings.TQA.PenaltyScores.Value,
                                 error => error.Kind.Id,
                                 score => score.ErrorKindId,
                                 (error, sg) => new { error, sg })
                             .SelectMany(
                                 e => e.sg.DefaultIfEmpty(),
                                 (e, s) => new { e, s })
                             .OrderBy(e => e.e.error.Kind.Message)
                             .ThenBy(e => e.e.error.Tu.FullFileName)
                             .ThenBy(e => e.e.error.Tu.Index)
                             .Select(e => new
                             {
                                 e.e.error,
                                 PenaltyScore = e.s == null ? 0 : e.s.PenaltyScore.Value
                             });

            // Each row written is counted once, and ignoreCount gains one per ignored row. With
            // IncludeIgnoredItems off, ignoreCount therefore stays 0.
            foreach (var errorPair in errors)
            {
                var error = errorPair.error;

                var highlighter = new ExcelHighlighter(error);

                var fileName = error.Tu.FullFileName;

                commonErrorsDataTable.AddCustomErrorsRow(
                    error.Kind.Message,
                    highlighter.SourceText,
                    highlighter.TargetText,
                    fileName,
                    error.Tu.Position,
                    error.Tu.Languages.Target.EnglishName,
                    error.Comment,
                    error.IsProtected.ToYesNo(),
                    error.IsIgnored,
                    errorPair.PenaltyScore,
                    error.Match);

                ++errorCount;
                // For example, 5 rows of which 2 are ignored leave errorCount 5 and ignoreCount 2,
                // which are the values passed to GetErrorTitle and GetIgnoredHeader below.
                ignoreCount += error.IsIgnored ? 1 : 0;
            }

            var reportData = new ReportData();
            reportData.Tables.Add(commonErrorsDataTable);
            reportData.Variables.Add("ErrorTitle", this.GetErrorTitle(errorCount, ignoreCount));
            reportData.Variables.Add("IgnoredHeader", this.GetIgnoredHeader(ignoreCount));
            // The variable key comes from nameof, so it is "ErrorGroupName", matching the property
            // name.
            reportData.Variables.Add(nameof(this.ErrorGroupName), this.ErrorGroupName);

            this.AddTQAVariables(reportData);

            // The query is deferred, so selecting from it here runs the filter, join and sort a
            // second time. The language info therefore sees the same errors as the table,
            // including any duplicates that the join produced.
            reportData.Variables.Add(
                "CommonErrorsLangs",
                this.GetLanguageInfo(
                    errors.Select(x => x.error),
                    languageName));

            return reportData;
        }
    }
}
