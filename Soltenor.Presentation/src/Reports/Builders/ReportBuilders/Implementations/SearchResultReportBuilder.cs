/*
 * Exports search results to SearchTemplate.xls, one row per result with file name, target
 * language, unit position and highlighted source and target text. SearchResults is set from
 * outside before Create. The query and flags from arguments.SearchArguments go into variables so
 * the sheet can show what was searched, and CommonErrorsLangs carries the base class's
 * per-language summary.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Data.ExcelSearchResults;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations
{
    [Export]
    public class SearchResultReportBuilder : BaseReportBuilder
    {
        public override string UniqueName { get { return "Search"; } }
        protected override string TemplateName { get { return "SearchTemplate.xls"; } }

        public List<SearchTuViewModel> SearchResults { get; set; }

        [ImportingConstructor]
        public SearchResultReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils)
            : base(reportFactory, blFileService, projectService, systemUtils)
        {
        }

        protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
        {
            var searchTable = new SearchResultsDataTable();

            // A null or empty languageCode keeps every result. Filtered rows are sorted by full
            // path and then by unit position, so the results of one file stay together. The lazy
            // query runs again for the language summary.
            var enabledResults =
                SearchResults.Where(result => string.IsNullOrEmpty(languageCode) || result.Target.SegmentLanguage.Code == languageCode)
                            .OrderBy(result => result.FullPath)
                            .ThenBy(result => result.Tu.Position);
            foreach (var result in enabledResults)
            {
                var excelHighlighter = new ExcelHighlighter(result);
                // Only the file name is written, but sorting used the full path. Two files with
                // the same name in different folders therefore stay in separate runs of rows.
                var errorFileName = _systemUtils.Path.GetFileName(result.FullPath);
                searchTable.AddSearchResultsRow(
                    errorFileName,
                    result.TargetLanguage,
                    result.Tu.Position,
                    excelHighlighter.SourceText,
                    excelHighlighter.TargetText);
            }
            // Every search variable is read from arguments.SearchArguments, so it has to be set
            // for search reports.
            var data = new ReportData
            {
                Tables =
                {
                    searchTable
                },
                Variables =
                {
                    ["SearchMode"] = arguments.SearchArguments.SearchMode,
                    ["SearchSourceQuery"] = arguments.SearchArguments.SearchSourceQuery,
                    ["SearchSourceFlags"] = arguments.SearchArguments.SearchSourceFlags,
                    ["SearchTargetQuery"] = arguments.SearchArguments.SearchTargetQuery,
                    ["SearchTargetFlags"] = arguments.SearchArguments.SearchTargetFlags
                }
            };
            // Counts matching results per target language and adds zero counts for other loaded
            // languages, unless languageName limits the summary to one language.
            data.Variables.Add("CommonErrorsLangs", GetLanguageInfo(enabledResults.Select(x => x.Target), languageName));

            return data;
        }

        /// <summary>
        /// A report is only offered when SearchResults passes IsNotNullAndFull.
        /// </summary>
        public override bool CanCreate()
        {
            return SearchResults.IsNotNullAndFull();
        }
    }
}
