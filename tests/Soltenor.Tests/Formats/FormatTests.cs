/*
 * Loads a sample file of each supported translation format through the streamer FormatsComposition
 * picks for its path. It then edits a target and checks that saving changes only that text. Save
 * reads the original again and writes a sibling copy. Content turns both files into comparable
 * text, and the original's text gets the same edit before the comparison. Other tests cover tag
 * write-back, SDL specifics, project loading, broken files, and refusals through storage and the
 * file service.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Domain.XlsFiles.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Languages;
using Xunit;

namespace Soltenor.Tests.Formats
{
    /// <summary>
    /// xUnit creates one FormatsComposition for all tests of this class and passes it to the
    /// constructor.
    /// </summary>
    public class FormatTests : IClassFixture<FormatsComposition>
    {
        private readonly FormatsComposition _formats;

        public FormatTests(FormatsComposition formats)
        {
            _formats = formats;
        }

        private IBlFile Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return _formats.Streamer(path).LoadBlFile(stream, path);
        }

        /// <summary>
        /// Saves as the storage does: the streamer reads the original and writes the new file.
        /// </summary>
        private string Save(string path, IBlFile file)
        {
            // For "a.xlf" this gives "a.xlf.saved.xlf". Keeping the extension last lets Content
            // treat the copy like its original.
            var saved = path + ".saved" + Path.GetExtension(path);
            using (var origin = File.OpenRead(path))
            using (var output = File.Create(saved))
                _formats.Streamer(path).SaveBlFile(origin, file, output);
            return saved;
        }

        private static void Replace(ISegment segment, string oldText, string newText)
        {
            // Text is replaced only inside text elements. Every other element, tags included, is
            // passed through to Update unchanged.
            segment.Update(segment.GetAllElements()
                .Select(e => e is TextSegmentElement t ? new TextSegmentElement(t.Text.Replace(oldText, newText)) : e).ToList());
        }

        /// <summary>
        /// Only text elements are joined, so tags never appear in the compared strings.
        /// </summary>
        private static string Text(ISegment segment) => string.Concat(segment.GetAllElements().OfType<TextSegmentElement>().Select(e => e.Text));

        private static int Tags(ISegment segment) => segment.GetAllElements().OfType<TagSegmentElement>().Count();

        /// <summary>
        /// The XLIFF inside a package, a spreadsheet's rows, else the file's text.
        /// </summary>
        private static string Content(string path)
        {
            // Spreadsheets are compared as rows of tab-joined cells. The "xlz" test has no dot, so
            // it also matches ".mqxlz". For these packages the XLIFF is the first zip entry whose
            // name contains "xl".
            if (path.EndsWith(".xls"))
                return string.Join("\n", ProgramComposition.Instance.Get<IXlsRowReader>().ReadRows(path, 4).Select(r => string.Join("\t", r)));
            if (!path.EndsWith("xlz"))
                return File.ReadAllText(path);
            using (var zip = ZipFile.Read(path))
            using (var reader = new StreamReader(zip.Entries.First(e => e.FileName.Contains("xl")).OpenReader()))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Formats whose theory data gives no language code are expected to load with
        /// Language.Unresolved.
        /// </summary>
        private Language LanguageOf(string code) => code == null ? Language.Unresolved : _formats.Languages.Get(code);

        [Theory]
        [InlineData("plain.xlf", 3, 3, 0, "en-US", "de-DE", null, null)]
        [InlineData("crowdin.xliff", 2, 2, 0, "en", "de", "state=\"needs-translation\"", "state=\"translated\"")]
        [InlineData("xtm.xlf", 2, 1, 100, "en-US", "de-DE", null, null)]
        [InlineData("sdl.sdlxliff", 2, 2, 100, "en-US", "de-DE", null, null)]
        [InlineData("sample.xlz", 3, 3, 0, "en-US", "de-DE", null, null)]
        [InlineData("sample.mqxlz", 3, 3, 0, "en-US", "de-DE", null, null)]
        [InlineData("sample.ttx", 2, 2, 100, "EN-US", "DE-DE", null, null)]
        [InlineData("sample.txml", 2, 2, 100, "en-US", "de-DE", null, null)]
        [InlineData("sample.txt", 2, 2, 100, null, null, null, null)]
        [InlineData("sample.xls", 2, 0, 0, null, null, null, null)]
        public void FileLoadsAndAnEditedTargetIsSavedWithTheRestUnchanged(string name, int units, int tags, int match,
            string source, string target, string stateBefore, string stateAfter)
        {
            var path = _formats.PathOf(name);
            var file = Load(path);

            // tags counts the tag elements of the second source, and match is the first unit's
            // MatchPercent.
            Assert.Equal(units, file.TranslationUnits.Count);
            Assert.Equal(LanguageOf(source), file.Languages.Source);
            Assert.Equal(LanguageOf(target), file.Languages.Target);
            var first = file.TranslationUnits[0];
            Assert.Equal("Good morning", Text(first.Source));
            Assert.Equal("Guten Morgen", Text(first.Target));
            Assert.Equal(match, first.MatchPercent);
            var second = file.TranslationUnits[1];
            Assert.Equal("Hello world", Text(second.Source));
            Assert.Equal("Hallo Welt", Text(second.Target));
            Assert.Equal(tags, Tags(second.Source));

            Replace(first.Target, "Morgen", "Abend");
            Assert.True(file.IsModified);
            var saved = Save(path, file);

            // The expected file is the original with only the first "Guten Morgen" replaced. For
            // the Crowdin file, the first state attribute also changes. Any other difference in
            // the saved file fails the test.
            var expected = new Regex("Guten Morgen").Replace(Content(path), "Guten Abend", 1);
            if (stateBefore != null)
                expected = new Regex(Regex.Escape(stateBefore)).Replace(expected, stateAfter, 1);
            Assert.Equal(expected, Content(saved));
            var reloaded = Load(saved);
            Assert.Equal("Guten Abend", Text(reloaded.TranslationUnits[0].Target));
            Assert.Equal("Hallo Welt", Text(reloaded.TranslationUnits[1].Target));
            Assert.Equal(tags, Tags(reloaded.TranslationUnits[1].Source));
        }

        /// <summary>
        /// The blank second row of the sheet gives no unit, so the second unit is the third row.
        /// </summary>
        [Fact]
        public void AnExcelTargetAfterABlankRowIsSavedIntoItsOwnRow()
        {
            var path = _formats.PathOf("blank-row.xls");
            var file = Load(path);
            // Unit index 1 comes from the sheet's third row.
            Replace(file.TranslationUnits[1].Target, "Welt", "Erde");

            var saved = Save(path, file);

            // A target written to the blank row would show as a row of its own.
            Assert.Equal(Content(path).Replace("Hallo Welt", "Hallo Erde"), Content(saved));
        }

        [Fact]
        public void XliffTagsAreWrittenBackInPlaceAndAMissingTargetIsAdded()
        {
            var path = _formats.PathOf("plain.xlf");
            var file = Load(path);
            Replace(file.TranslationUnits[1].Target, "Hallo", "Servus");
            file.TranslationUnits[2].Target.Update(new[] { (SegmentElement)new TextSegmentElement("Danke") }.ToList());

            var saved = File.ReadAllText(Save(path, file));

            // The edited second target keeps its g and x tags in place. The third unit gets a
            // target written right after its source.
            Assert.Contains("<target>Servus <g id=\"b1\">Welt</g><x id=\"br1\" /></target>", saved);
            Assert.Contains("<source>Thanks</source><target>Danke</target>", saved);
            // Reloading the saved copy gives back the added target.
            Assert.Equal("Danke", Text(Load(path + ".saved.xlf").TranslationUnits[2].Target));
        }

        [Fact]
        public void SdlXliffTagsCommentsAndSegmentStatesAreReadAndTagsWrittenBack()
        {
            var path = _formats.PathOf("sdl.sdlxliff");
            var file = Load(path);

            // SDL tags carry both a short and a long text, and comments in the target are read as
            // CommentTagSegmentElement. Status and match percent also come from the file.
            var bold = file.TranslationUnits[1].Source.GetAllElements().OfType<TagSegmentElement>().First();
            Assert.Equal("bold", bold.ShortText);
            Assert.Equal("<b>", bold.LongText);
            var comment = file.TranslationUnits[1].Target.GetAllElements().OfType<CommentTagSegmentElement>().First();
            Assert.Equal("c7", comment.Id);
            Assert.Equal("Translated", file.TranslationUnits[0].Status);
            Assert.Equal(75, file.TranslationUnits[1].MatchPercent);

            Replace(file.TranslationUnits[1].Target, "Hallo", "Servus");
            // The saved file must equal the original with every "Hallo" replaced, so tags and
            // comments are written back byte for byte.
            Assert.Equal(File.ReadAllText(path).Replace("Hallo", "Servus"), File.ReadAllText(Save(path, file)));
        }

        [Fact]
        public void ProjectOpensTheLatestTargetFilesOnly()
        {
            // The storage picked for the .sdlproj path opens it as a container. Its Entires hold
            // only the de-DE sdlxliff.
            var container = _formats.Storage(_formats.PathOf("project/sample.sdlproj")).Load(_formats.PathOf("project/sample.sdlproj"));

            Assert.Equal(new[] { _formats.PathOf("project/de-DE/guide.docx.sdlxliff") }, container.Entires.Select(f => f.FullName));
        }

        [Theory]
        [InlineData("broken.xlf", BlFileLoadStatus.InvalidXml)]
        [InlineData("broken.sdlxliff", BlFileLoadStatus.InvalidXml)]
        [InlineData("broken.ttx", BlFileLoadStatus.InvalidXml)]
        [InlineData("broken.txml", BlFileLoadStatus.InvalidXml)]
        [InlineData("broken.xlz", BlFileLoadStatus.Failed)]
        public void BrokenFileGivesAnInvalidFile(string name, BlFileLoadStatus status)
        {
            var path = _formats.PathOf(name);

            // A broken file still gives exactly one entry, an IInvalidBlFile with a status and a
            // non-empty message. The XML formats give InvalidXml, and the xlz package gives
            // Failed.
            var entry = Assert.Single(_formats.Storage(path).Load(path).Entires);

            Assert.Equal(status, entry.Status);
            Assert.False(string.IsNullOrEmpty(((IInvalidBlFile)entry).ErrorMessage));
        }

        /// <summary>
        /// Word documents are read through MS Word, which cannot be started here.
        /// </summary>
        [Fact]
        public void WordDocumentNeedsWord()
        {
            var path = _formats.PathOf("guide.docx");
            // The file at the docx path is first overwritten with plain text, and loading it still
            // gives a Failed entry.
            File.WriteAllText(path, "{0>Good morning<}0{>Guten Morgen<0}");

            var entry = Assert.Single(_formats.Storage(path).Load(path).Entires);

            Assert.Equal(BlFileLoadStatus.Failed, entry.Status);
        }

        [Fact]
        public void LoadingThroughTheFileServiceIsRefusedWithoutTheLicenceProtector()
        {
            // IBlFileService is taken from the composition container's exports, unlike the
            // streamers and storages above. AddFileAsync is waited on through Result.
            var service = _formats.Container.GetExportedValue<IBlFileService>();

            var entry = Assert.Single(service.AddFileAsync(_formats.PathOf("crowdin.xliff")).Result.Entires);

            // The storage asks the licence which languages are granted; the protector is not here.
            Assert.Equal(BlFileLoadStatus.Failed, entry.Status);
            // The message names the missing protector, and the failed entry has no units.
            Assert.Contains("WinlicenseSDK", ((IInvalidBlFile)entry).ErrorMessage);
            Assert.Empty(entry.TranslationUnits);
        }
    }
}
