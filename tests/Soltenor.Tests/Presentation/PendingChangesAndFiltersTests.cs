using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Presentation.Report.PendingChanges;
using Soltenor.Presentation.Report.ViewModels.ErrorFilters;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Presentation
{
    [Collection("Core")]
    public class PendingChangesAndFiltersTests
    {
        [Fact]
        public void EditsShowAsPendingChangesAndRollingThemBackRestoresTheTargets()
        {
            using (var c = new ScopedComposition("presentation"))
            {
                var file = ProgramComposition.Instance.File(c.PathOf("pending.txt"), ("Open the file", "Datei öffnen"), ("Close", "Schließen"));
                var tab = c.Get<PendingChangesTabViewModel>();
                var first = file.TranslationUnits[0].Target;
                var second = file.TranslationUnits[1].Target;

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
                var errors = file.TranslationUnits.Select(tu => new CommonError(kind, tu, null, null)).ToList();
                errors[0].SetAutoIgnored("rule");
                var factory = c.Get<IErrorFilterFactory>();

                var unignored = factory.GetFilters<CommonError>(new FilterConditions { ShowUnignored = true, ShowProtected = true, ShowUnprotected = true })
                    .Aggregate<IErrorFilter<CommonError>, System.Collections.Generic.IEnumerable<CommonError>>(errors, (e, f) => f.Filter(e));
                var ignored = factory.GetFilters<CommonError>(new FilterConditions { ShowIgnored = true, ShowProtected = true, ShowUnprotected = true })
                    .Aggregate<IErrorFilter<CommonError>, System.Collections.Generic.IEnumerable<CommonError>>(errors, (e, f) => f.Filter(e));
                var nothing = factory.GetFilters<CommonError>(new FilterConditions { ShowIgnored = true, ShowUnignored = true })
                    .Aggregate<IErrorFilter<CommonError>, System.Collections.Generic.IEnumerable<CommonError>>(errors, (e, f) => f.Filter(e));

                Assert.Same(errors[1], Assert.Single(unignored));
                Assert.Same(errors[0], Assert.Single(ignored));
                Assert.Empty(nothing);
            }
        }
    }
}
