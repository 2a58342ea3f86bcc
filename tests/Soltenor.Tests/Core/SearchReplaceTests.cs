/*
 * Runs ISearchManager over three units. Plain, regex and power-syntax patterns select units by
 * their target text, a found match is replaced through SearchTuViewModel, and malformed patterns
 * raise exceptions. SearchTarget always passes SourceAndTarget mode with default source options,
 * so the pattern comes from the target options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch;
using Soltenor.Core.Segments;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Core
{
    [Collection("Core")]
    public class SearchReplaceTests
    {
        private static readonly ProgramComposition Core = ProgramComposition.Instance;

        /// <summary>
        /// Units get positions "1", "2" and "3" in the order of the pairs here. Each call builds a
        /// new file, so edits in one test do not carry over.
        /// </summary>
        private static List<ITranslationUnit> Units() => Core.File("search.txt",
            ("Click OK to save", "Klicken Sie auf OK, um zu speichern"),
            ("Version 2.5 is out", "Version 2,5 ist da"),
            ("Cancel", "Abbrechen")).TranslationUnits;

        private static List<TuRanges> SearchTarget(List<ITranslationUnit> units, SearchOptions target) =>
            Core.Get<ISearchManager>().Search(units, SearchMode.SourceAndTarget, new SearchOptions(), target);

        [Fact]
        public void PlainRegexAndPowerSearchFindUnitsAndReplaceInTarget()
        {
            var units = Units();
            Assert.Equal(new[] { "1" }, SearchTarget(units, new SearchOptions { Pattern = "OK" }).Select(r => r.Tu.Position));
            Assert.Equal(new[] { "2" }, SearchTarget(units, new SearchOptions { Pattern = @"\d+,\d+", IsRegex = true }).Select(r => r.Tu.Position));
            // In power syntax, "or" matches either term, which gives units 1 and 3. A leading
            // minus excludes a term, so "Version -OK" keeps only unit 2.
            Assert.Equal(new[] { "1", "3" }, SearchTarget(units, new SearchOptions { Pattern = "OK or Abbrechen", PowerSyntax = true }).Select(r => r.Tu.Position));
            Assert.Equal(new[] { "2" }, SearchTarget(units, new SearchOptions { Pattern = "Version -OK", PowerSyntax = true }).Select(r => r.Tu.Position));

            // "ok" with WholeWords still finds "OK", so this search ignores case. Single asserts
            // that exactly one unit matched before the preview is set and replaced.
            var found = new SearchTuViewModel(SearchTarget(units, new SearchOptions { Pattern = "ok", WholeWords = true }).Single());
            found.SetPreview("Okay");
            found.Replace();
            Assert.Equal("Klicken Sie auf Okay, um zu speichern", units[0].Target.Views.OmitTags.Text);
            Assert.True(units[0].Target.HasChanges);
        }

        [Fact]
        public void BadPatternsAreReported()
        {
            // An unbalanced regex throws ArgumentException from the search itself. PowerParser
            // reports a bad regex inside power syntax with a different exception than an error in
            // the power syntax.
            Assert.Throws<ArgumentException>(() => SearchTarget(Units(), new SearchOptions { Pattern = "(OK", IsRegex = true }));
            Assert.Throws<PowerParseRegexException>(() => PowerParser.Parse(new SearchOptions { Pattern = "OK [", IsRegex = true, PowerSyntax = true }));
            Assert.Throws<PowerParseException>(() => PowerParser.Parse(new SearchOptions { Pattern = "(OK", PowerSyntax = true }));
        }
    }
}
