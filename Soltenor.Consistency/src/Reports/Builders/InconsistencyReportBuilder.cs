/*
 * Turns stored consistency errors into the data for an Excel inconsistency report. The exported
 * creator reads every ConsistencyError from error storage and puts it, with the TQA result, on the
 * injected builder. Then GetReportData fills an error table and a linked item table, plus header
 * variables. Errors are filtered by target language and ignore state, paired with any configured
 * penalty score, and sorted. Each error's units are grouped by identical source and target text,
 * so one item row lists every file position where that pair occurs.
 */
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Text;
using Soltenor.Consistency.Reports.Data.ConsistencyExcelErrors;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.TQA;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Consistency.Reports.Builders
{
    [Export(typeof(IErrorReportBuilderCreator))]
    [Export(typeof(IReportBuilderCreator))]
    internal class InconsistencyBuilderCreator : ErrorReportBuilderCreator
    {
        private readonly InconsistencyReportBuilder _builder;
        public override ReportType ReportType => ReportType.Consistency;
        [ImportingConstructor]
        public InconsistencyBuilderCreator(Core.Checking.Services.IErrorStorage errorStorage, InconsistencyReportBuilder builder) : base(errorStorage)
        {
            _builder = builder;
        }
        public override IReportBuilder CreateBuilder(TQAResult tqa)
        {
            // The same builder instance gets new Errors and TQA on each call, so a later call
            // replaces the data of an earlier one. GetReportData reads these properties, so they
            // must be set before it runs.
            _builder.Errors = _errorStorage.Get<ConsistencyError>().ToList();
            _builder.TQA = tqa;
            return _builder;
        }
    }

    [Export]
    [Export(typeof(IErrorReportBuilder))]
    public class InconsistencyReportBuilder : ErrorReportBuilder<ConsistencyError>
    {
        /// <summary>
        /// Upper bound on the characters kept in one item row's file list before it is cut off.
        /// </summary>
        private const int LimitFileStringLength = 30000;
        public override string UniqueName => "Inconsistency";
        protected override string TemplateName => "InconsistencyTemplate.xls";

        public override bool CanCreate()
        {
            // The report is offered only when the inconsistency setting is activated.
            return _appSettings.Settings.Inconsistency.IsActivated;
        }

        [ImportingConstructor]
        public InconsistencyReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, 
            IProjectService projectService, ISystemUtils systemUtils, IAppSettingsService appSettings) : 
            base(reportFactory, blFileService, projectService, systemUtils, appSettings)
        {
        }
        #region ReportBuilder
        protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
        {
            var errorTable = new ConsistencyErrorsDataTable();
            var errorItemTable = new ConsistencyItemsDataTable();

            // A null or empty languageCode keeps all languages. DefaultIfEmpty makes this a left
            // join, so an error with no matching penalty score still appears, with score 0. An
            // error matching several scores appears once per match. The query is deferred and is
            // enumerated again for the language info.
            var consistencyWithScores = from error in Errors.Where(error =>
                                            (string.IsNullOrEmpty(languageCode) || error.File.Languages.Target.Code == languageCode) &&
                                            (arguments.IncludeIgnoredItems || !error.IsIgnored))
                                        from penaltyScore in _appSettings.Settings.TQA.PenaltyScores.Value.Where(
                                            s => error.Kind.Id == s.ErrorKindId).DefaultIfEmpty()
                                        orderby error.Kind.Message, error.Tu.FullFileName, error.Tu.Index
                                        select new
                                        {
                                            Error = error,
                                            Score = penaltyScore?.PenaltyScore.Value ?? 0
                                        };

            int errorCount = 0;
            int sourceIgnoredCount = 0;
            int targetIgnoredCount = 0;
            foreach (var errors in consistencyWithScores)
            {
                var error = errors.Error;
                // Any kind other than SourceInconsistency counts as a target inconsistency for the
                // ignored counters below.
                bool isSourceInconsistency = error.Kind.Id == Core.Checking.Errors.ErrorKind.Consistency.SourceInconsistency.Id;
                errorTable.AddConsistencyErrorsRow(
                    isSourceInconsistency,
                    error.IsIgnored,
                    error.Comment,
                    errors.Score);
                ++errorCount;

                // For example, an ignored source error adds 1 to sourceIgnoredCount, an ignored
                // target error adds 1 to targetIgnoredCount, and an error that is not ignored adds
                // to neither.
                sourceIgnoredCount += error.IsIgnored && isSourceInconsistency ? 1 : 0;
                targetIgnoredCount += !error.IsIgnored || isSourceInconsistency ? 0 : 1;
            
                //Group by the same scource+target
                foreach (var segmentGroup in error.InconsistencyUnits.GroupBy(el => (el.Source.Segment.Views.Original.Text + (el.Target.Segment.Views.Original.Text))))
                {
                    StringBuilder fileListBuilder = new StringBuilder();
                    // Grouping by path and then flattening places entries from the same file next
                    // to each other, with files in first-seen order.
                    foreach (var f in segmentGroup.GroupBy(el => el.FullPath).SelectMany(fg => fg))
                    {
                        fileListBuilder.AppendFormat("{0} ({1})\n", f.FullPath, f.Tu.Position);
                    }
                    // Drops the newline after the last entry.
                    if (fileListBuilder.Length > 1)
                        --fileListBuilder.Length;
                    // The cut happens before "\n..." is appended, so the final text can be up to 4
                    // characters over the limit.
                    if (fileListBuilder.Length > LimitFileStringLength)
                    {
                        fileListBuilder.Length = LimitFileStringLength;
                        fileListBuilder.Append("\n...");
                    }
                    // All units in the group share the same texts, so the first unit supplies the
                    // highlighting, the protected flag and the match value.
                    var highlighter = new ExcelHighlighter(segmentGroup.First());
                    // errorTable.Last() is the error row added just above, so each item row links
                    // to its parent error.
                    errorItemTable.AddConsistencyItemsRow(
                        highlighter.SourceText,
                        highlighter.TargetText,
                        fileListBuilder.ToString(),
                        errorTable.Last(),
                        segmentGroup.First().IsProtected.ToYesNo(),
                        segmentGroup.First().Match);
                }
            }

            ReportData resultData = new ReportData();
            resultData.Tables.Add(errorTable);
            resultData.Tables.Add(errorItemTable);

            // The title gets the total of ignored source and target errors.
            resultData.Variables.Add("ErrorTitle", GetErrorTitle(errorCount, sourceIgnoredCount + targetIgnoredCount));
            resultData.Variables.Add("IgnoredSourceHeader", GetIgnoredHeader(sourceIgnoredCount, true));
            resultData.Variables.Add("IgnoredTargetHeader", GetIgnoredHeader(targetIgnoredCount, false));
            resultData.Variables.Add("ErrorGroupName", ErrorGroupName);
            AddTQAVariables(resultData);

            resultData.Variables.Add("CommonErrorsLangs",
                GetLanguageInfo(consistencyWithScores.Select(x => x.Error), languageName));

            return resultData;
        }

        private string GetIgnoredHeader(int ignoredCount, bool isSourceHeader)
        {
            string field = isSourceHeader ? "Source" : "Target";
            // A zero count gives an empty header, so no ignored section is labelled.
            if (ignoredCount == 0)
            {
                return string.Empty;
            }
            // For example, 3 ignored source errors give "Ignored Inconsistency in Source (3)".
            return string.Format("Ignored {0} in {1} ({2})", UniqueName, field, ignoredCount);
        }
        #endregion
    }
}
