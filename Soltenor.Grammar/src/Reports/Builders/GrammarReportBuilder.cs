/*
 * Builds the data for the grammar Excel report from the stored grammar errors, to be filled into
 * the GrammarTemplate.xls template. GetReportData filters the errors by target language and
 * ignored state, sorts them by file and segment, and writes one table row for each. It then adds
 * the title, ignored header, group name, TQA and language variables that the template reads.
 * CanCreate makes the report available only while the grammar check setting is on.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Grammar.Reports.Data;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Grammar.Reports.Builders
{
    /// <summary>
    /// The grammar errors report: one row per error with its text, description and suggestions.
    /// </summary>
    [Export]
    [Export(typeof(IErrorReportBuilder))]
    public class GrammarReportBuilder : ErrorReportBuilder<GrammarError>
    {
        protected override string TemplateName => "GrammarTemplate.xls";

        public override string UniqueName => "Grammar";

        /// <summary>
        /// Offered while grammar checking is switched on, where the settings keep that switch.
        /// </summary>
        public override bool CanCreate()
        {
            return _appSettings.Settings.Spelling.GrammarCheck.Value;
        }

        [ImportingConstructor]
        public GrammarReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils, IAppSettingsService appSettings)
            : base(reportFactory, blFileService, projectService, systemUtils, appSettings)
        {
        }

        protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
        {
            var table = new GrammarErrorsDataTable();
            // The penalty scores are read once for the whole report, not once per error.
            var scores = _appSettings.Settings.TQA.PenaltyScores.Value;
            // A null or empty languageCode keeps errors of every target language. Ignored errors
            // stay only when the arguments ask for them. The list is materialized so the row loop
            // and the counts below see the same errors.
            var errors = Errors.Where(error =>
                    (string.IsNullOrEmpty(languageCode) || error.File.Languages.Target.Code == languageCode) &&
                    (arguments.IncludeIgnoredItems || !error.IsIgnored))
                .OrderBy(error => error.Tu.FullFileName)
                .ThenBy(error => error.Tu.Index)
                .ToList();

            foreach (var error in errors)
            {
                var highlighter = new ExcelHighlighter(error);
                // The score is the penalty set for the error's kind; a kind with no entry gets 0
                // from FirstOrDefault, and that 0 fills the int Score column.
                var score = scores.Where(s => s.ErrorKindId == error.Kind.Id).Select(s => s.PenaltyScore.Value).FirstOrDefault();
                // Values are added by position in the table's column order (Text, Description,
                // Suggestions, Source, Target, File, Position, Language, Comment, Protected,
                // Ignored, Score, Match), so a new column needs its value at the same place here.
                table.Rows.Add(error.WrongWord, error.Description, error.Suggestions.ToDelimitedString(", "), highlighter.SourceText, highlighter.TargetText,
                    error.Tu.FullFileName, error.Tu.Position, error.Tu.Languages.Target.EnglishName, error.Comment, error.IsProtected.ToYesNo(),
                    error.IsIgnored, score, error.Match);
            }

            // When ignored items are excluded, this count is 0, because the filter above already
            // dropped them.
            var ignoredCount = errors.Count(e => e.IsIgnored);
            var reportData = new ReportData();
            reportData.Tables.Add(table);
            reportData.Variables.Add("ErrorTitle", GetErrorTitle(errors.Count, ignoredCount));
            reportData.Variables.Add("IgnoredHeader", GetIgnoredHeader(ignoredCount));
            reportData.Variables.Add("ErrorGroupName", ErrorGroupName);
            AddTQAVariables(reportData);
            reportData.Variables.Add("CommonErrorsLangs", GetLanguageInfo(errors, languageName));
            return reportData;
        }
    }
}
