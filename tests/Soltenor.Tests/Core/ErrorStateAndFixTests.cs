/*
 * Tests that an error's ignored flag and comment survive a save and reload of the error states,
 * and that a fixable error rewrites its segment unless protection settings forbid it. Both tests
 * use the shared ProgramComposition instance. The Core collection keeps xUnit from running them
 * alongside other classes of that collection. The first test sends the states through the JSON
 * service and IErrorStateService. The second builds errors by hand with CheckErrorFactory and
 * ReplaceTextFixer.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Serialization;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Core
{
    [Collection("Core")]
    public class ErrorStateAndFixTests
    {
        private static readonly ProgramComposition Core = ProgramComposition.Instance;

        [Fact]
        public void IgnoredAndCommentedErrorKeepsItsStateAcrossProjectReload()
        {
            const string path = "/project/state.txt";
            var kind = ErrorKind.Formal.Omissions.TargetIdenticalToSource;
            // Builds a new error on each call, over the second unit of a newly built file at the
            // same path, with "Menu" highlighted in its target. The test relies on a new error of
            // the same path and kind picking up whatever state is stored.
            CheckError Error(CheckErrorKind k)
            {
                var tu = Core.File(path, ("Intro", "x"), ("Menu", "Menu")).TranslationUnits[1];
                return CheckErrorFactory.CreateCommon(k, tu, null, tu.Target.Views.OmitTags.GetRanges(new Regex("Menu")));
            }

            var error = Error(kind);
            // These two values are what GetInfo has to capture for the path.
            error.IsIgnored = true;
            error.Comment = "product name";

            var states = Core.Get<IErrorStateService>();
            var json = Core.Get<IJsonSerializationService>();
            // Serializes the path with the states gathered for it. Unload then clears them, so the
            // next assertion shows that a new error starts out not ignored.
            var saved = json.SerializedToString(new BlFileInfo { Path = path, States = states.GetInfo(path) });
            states.Unload();
            Assert.False(Error(kind).IsIgnored);

            var project = json.DeserializedString<BlFileInfo>(saved);
            // Loading the deserialized states restores them. The final EmptyTargetSegment check
            // shows that the state belongs to one error kind, not to every error of the unit.
            states.Load(project.Path, project.States);
            var reloaded = Error(kind);
            Assert.True(reloaded.IsIgnored);
            Assert.Equal("product name", reloaded.Comment);
            Assert.False(Error(ErrorKind.Formal.Omissions.EmptyTargetSegment).IsIgnored);
        }

        [Fact]
        public void FixIsAppliedToTheSegmentUnlessProtectionForbidsIt()
        {
            var file = Core.File("/project/fix.txt", ("Hello  world", "Hallo  Welt"));
            var tu = file.TranslationUnits[0];
            var ranges = tu.Target.Views.OmitTags.GetRanges(new Regex("  "));
            // The fixer replaces the double-space range with a single space. AutoFixPreview shows
            // that result before Fix changes tu.Target and marks it changed.
            var error = CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.IncorrectSpaceAfterPunctuation, tu, null, ranges,
                new ReplaceTextFixer(tu.Target, ranges, " "));
            Assert.True(error.IsFixable);
            Assert.Equal("Hallo Welt", error.AutoFixPreview.Segment.Views.OmitTags.Text);

            error.Fix();
            Assert.Equal("Hallo Welt", tu.Target.Views.OmitTags.Text);
            Assert.True(tu.Target.HasChanges);

            // With DisallowAutoFix on and the file protected, the new error reports IsFixable
            // false. Its Fix leaves the target at "Hallo Welt" rather than "Hallo World". These
            // settings are loaded into the shared composition.
            var settings = new SettingsContainer();
            settings.Protection.DisallowAutoFix.Value = true;
            Core.Get<IAppSettingsService>().Load(settings);
            file.IsProtected = true;
            var unfixable = CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.IncorrectSpaceAfterPunctuation, tu, null, ranges,
                new ReplaceTextFixer(tu.Target, tu.Target.Views.OmitTags.GetRanges(new Regex("Welt")), "World"));
            Assert.False(unfixable.IsFixable);
            unfixable.Fix();
            Assert.Equal("Hallo Welt", tu.Target.Views.OmitTags.Text);
        }
    }
}
