/*
 * Tests presentation pieces on files built by the program composition: the pending-changes tab and
 * its rollback, the report's error filters, and the file dialogs' filter strings. The first two
 * tests use a scoped composition named presentation that is disposed at the end of the test. The
 * dialog test uses the shared program composition. It pairs each filter list with a predicate for
 * the extensions its reader takes and checks every pattern against that predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Custom.Parsers.Interfaces;
using Soltenor.Presentation.Report.PendingChanges;
using Soltenor.Presentation.Report.ViewModels.ErrorFilters;
using Soltenor.Presentation.UI.Services.Interfaces;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Presentation
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, not in parallel with each other.
    /// </summary>
    [Collection("Core")]
    public class PendingChangesAndFiltersTests
    {
        [Fact]
        public void EditsShowAsPendingChangesAndRollingThemBackRestoresTheTargets()
        {
            using (var c = new ScopedComposition("presentation"))
            {
                // Two translation units, each with a source and a target; the targets are the
                // texts later edited and rolled back.
                var file = ProgramComposition.Instance.File(c.PathOf("pending.txt"), ("Open the file", "Datei öffnen"), ("Close", "Schließen"));
                var tab = c.Get<PendingChangesTabViewModel>();
                var first = file.TranslationUnits[0].Target;
                var second = file.TranslationUnits[1].Target;

                // Each Update is one change the tab is expected to list, one entry per edited
                // target.
                first.Update(TagElementFactory.CreateElements("Datei jetzt öffnen").ToList());
                second.Update(TagElementFactory.CreateElements("Schließen!").ToList());

                Assert.Equal(2, tab.Changes.Count);
                // (Rolling back all goes through a long-run command that asks WPF's CommandManager
                // to requery, so here each change is selected and rolled back.)
                tab.SelectedChange = tab.Changes.Single(x => x.TranslationUnit.Target == first);
                tab.RollbackCommand.Execute(null);
                Assert.Single(tab.Changes);
                tab.SelectedChange = tab.Changes.Single();
                tab.RollbackCommand.Execute(null);

                Assert.Empty(tab.Changes);
                Assert.True(tab.NoChanges);
                Assert.Equal("Datei öffnen", string.Concat(first.GetAllElements().Select(e => e.CopyingText)));
                Assert.False(second.HasChanges);
                // The tab is disposed inside the using block, before the composition that supplied
                // it.
                tab.Dispose();
            }
        }

        [Fact]
        public void TheReportFiltersHideIgnoredErrorsWhenAsked()
        {
            using (var c = new ScopedComposition("presentation"))
            {
                var file = ProgramComposition.Instance.File(c.PathOf("filters.txt"), ("One", "Eins"), ("Two", "Zwei"));
                var kind = ErrorKind.Formal.Omissions.EmptyTargetSegment;
                // One error of the same kind per unit, and only the first is marked auto-ignored,
                // so each filter result shows which of the two it keeps.
                var errors = file.TranslationUnits.Select(tu => new CommonError(kind, tu, null, null)).ToList();
                errors[0].SetAutoIgnored("rule");
                var factory = c.Get<IErrorFilterFactory>();

                // The filters from one condition set are applied in turn, each narrowing the
                // result of the one before, starting from all the errors.
                var unignored = factory.GetFilters<CommonError>(new FilterConditions { ShowUnignored = true, ShowProtected = true, ShowUnprotected = true })
                    .Aggregate<IErrorFilter<CommonError>, System.Collections.Generic.IEnumerable<CommonError>>(errors, (e, f) => f.Filter(e));
                var ignored = factory.GetFilters<CommonError>(new FilterConditions { ShowIgnored = true, ShowProtected = true, ShowUnprotected = true })
                    .Aggregate<IErrorFilter<CommonError>, System.Collections.Generic.IEnumerable<CommonError>>(errors, (e, f) => f.Filter(e));
                // With ShowProtected and ShowUnprotected both off, both errors are filtered out
                // even though both ignore options are on.
                var nothing = factory.GetFilters<CommonError>(new FilterConditions { ShowIgnored = true, ShowUnignored = true })
                    .Aggregate<IErrorFilter<CommonError>, System.Collections.Generic.IEnumerable<CommonError>>(errors, (e, f) => f.Filter(e));

                Assert.Same(errors[1], Assert.Single(unignored));
                Assert.Same(errors[0], Assert.Single(ignored));
                Assert.Empty(nothing);
            }
        }

        /// <summary>
        /// Each file dialog's filter entry is a "Description|*.a;*.b" pair naming only extensions the
        /// dialog's reader takes: the import parsers and the custom-check parsers choose by extension
        /// and refuse others; the report and glossary savers write .xlsx or .xls, the word-forms stores
        /// are .vforms (SQL CE) or .svforms (SQL Server), and the dialogs save untranslatables as .txt,
        /// profiles as .vprofile and projects as .vproject.
        /// </summary>
        [Fact]
        public void EachFileDialogFilterNamesOnlyWhatItsReaderTakes()
        {
            var c = ProgramComposition.Instance;
            var filters = c.Get<IDialogFiltersService>();
            var parsers = c.Get<IParserFactory>();
            var checks = c.Get<ICustomEntryParserFactory>();
            // An extension counts as parsed when the factory returns a parser for a file named "a"
            // followed by that extension.
            Func<string, bool> parsed = e => Takes(() => parsers.GetParser("a" + e));
            Func<string, bool> excel = e => e == ".xls" || e == ".xlsx";
            var readers = new List<(IEnumerable<string> Filters, Func<string, bool> Reads)>
            {
                (filters.GetImportGlossaryFilters(), parsed),
                (filters.GetImportWordFormsFilters(), parsed),
                (filters.GetCustomCheckFilters(), e => Takes(() => checks.GetParser("a" + e))),
                (filters.GetSaveReportFilters(), excel),
                (filters.GetExportGlossaryFilters(), excel),
                (filters.GetOpenWordFormsFilter(), e => e == ".vforms" || e == ".svforms"),
                (filters.GetUntranslatablesFilters(), e => e == ".txt"),
                (filters.GetProfileFilters(), e => e == ".vprofile"),
                (filters.GetProjectsFilters(), e => e == ".vproject")
            };

            foreach (var (entries, reads) in readers)
            {
                foreach (var entry in entries)
                {
                    var parts = entry.Split('|');
                    // Each entry must be exactly one description and one pattern list separated by
                    // |, and the description must not be blank.
                    Assert.True(parts.Length == 2 && parts[0].Trim().Length > 0, entry);
                    // Each pattern must be * then a dot and word characters only. The reader must
                    // also take the extension with the * removed, for example .xlsx from *.xlsx.
                    Assert.All(parts[1].Split(';'), pattern => Assert.True(Regex.IsMatch(pattern, @"^\*\.\w+$") && reads(pattern.Substring(1)), entry));
                }
            }
        }

        /// <summary>
        /// Turns a reader lookup into a yes or no: null, ArgumentException and
        /// NotSupportedException mean the extension is not taken, while any other exception still
        /// fails the test.
        /// </summary>
        private static bool Takes(Func<object> reader)
        {
            try
            {
                return reader() != null;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }
    }
}
