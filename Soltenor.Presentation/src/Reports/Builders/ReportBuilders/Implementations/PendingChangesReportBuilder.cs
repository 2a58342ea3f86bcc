/*
 * Lists pending changes from the PendingChangesTemplate.xls template, one row per change. Each row
 * holds highlighted source, target and saved target text, the file, the position, the last change
 * time and the target language. Changes is set from outside, and CanCreate needs it filled. A
 * language code from CreateByLanguages limits the rows to that target language. The title variable
 * counts the rows, and CommonErrorsLangs holds the per-language summary from the base class.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Report.PendingChanges;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Data.PendingChanges;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations
{
    [Export]
    public class PendingChangesReportBuilder : BaseReportBuilder
    {
        public override string UniqueName { get { return "PendingChanges"; } }
        protected override string TemplateName { get { return "PendingChangesTemplate.xls"; } }

        public ObservableCollection<PendingChangeViewModel> Changes { get; set; }

        [ImportingConstructor]
        public PendingChangesReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils)
            : base(reportFactory, blFileService, projectService, systemUtils)
        {
        }

        protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
        {
            var changesTable = new PendingChangesItemsDataTable();

            // An empty or null language code keeps every change. Rows are ordered by file full
            // name and then by unit position. The query is lazy and is enumerated again for the
            // language summary below.
            var enabledChanges = Changes
                .Where(c => string.IsNullOrEmpty(languageCode) || c.Target.SegmentLanguage.Code == languageCode)
                .OrderBy(c => c.Unit.File.FullName)
                .ThenBy(c => c.Unit.Position);
            var totalCount = 0;
            foreach (var change in enabledChanges)
            {
                // The highlighter formats this change's texts for Excel; a new one is made for
                // each row.
                var excelHighlighter = new PendingChangesExcelHighlighter(change);
                changesTable.AddPendingChangesItemsRow(
                    excelHighlighter.SourceText,
                    excelHighlighter.TargetText,
                    change.Unit.File.FullName,
                    change.Unit.Position,
                    change.LastChange,
                    excelHighlighter.SavedTargetText,
                    change.TranslationUnit.Languages.Target.EnglishName);
                // Counts the rows written so the title matches the table, for example "4 found"
                // after four rows.
                totalCount++;
            }
            var data = new ReportData
            {
                Tables =
                {
                    changesTable
                },
                Variables =
                {
                    ["PendingChangesTitle"] = $"{totalCount} found"
                }
            };
            // The summary covers the same filtered changes and adds zero counts for other loaded
            // languages, unless languageName narrows it to one language.
            data.Variables.Add("CommonErrorsLangs", GetLanguageInfo(enabledChanges.Select(x => x.Target), languageName));

            return data;
        }

        public override bool CanCreate()
        {
            return Changes.IsNotNullAndFull();
        }
    }
}
