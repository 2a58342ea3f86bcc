/*
 * Reads and writes XLIFF content packed inside a zip archive. Loading opens the archive, picks its
 * single XLIFF entry, parses it with XliffParser and wraps the translation units and languages in
 * a BlFile. Saving rereads the original archive rather than the loaded file, applies the edited
 * units to a fresh parse of the entry and serialises it back into that entry. It then writes the
 * whole archive to the output stream, so other entries are carried over as they were.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zip;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Data.Formats.Xliff.Default;
using Soltenor.Utilities.Xml;

namespace Soltenor.Data.Formats.Xlz
{
    public class XlzFileStreamer : IBlFileStreamer
    {
        public IBlFile LoadBlFile(Stream fileStream, string fileName)
        {
            var zip = ZipFile.Read(fileStream);
            ZipEntry xliffEntry = GetXliffZipEntry(zip);
            var xliffDocument = GetXDocument(xliffEntry);
            var parser = XliffParser.Create(xliffDocument.Root, fileName);
            return new BlFile(fileName, parser.GetTranslationUnits(), parser.Languages);
        }

        public void SaveBlFile(Stream originFileStream, IBlFile loadedFile, Stream modifedFileStream)
        {
            var zip = ZipFile.Read(originFileStream);
            ZipEntry xliffEntry = GetXliffZipEntry(zip);
            // Parsed again from the original archive so the update works on the full document, and
            // prefixes are remembered here for the write below.
            var xliffDocument = GetXDocument(xliffEntry, true);
            var parser = XliffParser.Create(xliffDocument.Root, loadedFile.FullName);
            parser.UpdateTranslationUnits(loadedFile.TranslationUnits);

            var xliffStream = new MemoryStream();

            using (var writer = XmlWriter.Create(xliffStream, XmlSettings.Writing))
            {
                // Written with the prefixes the entry had, as the XLIFF streamer writes .xlf files.
                XmlPrefixes.Save(xliffDocument, writer);
            }

            // Rewound so UpdateEntry reads the serialised XLIFF from its start rather than from
            // the end.
            xliffStream.Position = 0;

            zip.UpdateEntry(xliffEntry.FileName, xliffStream);

            zip.Save(modifedFileStream);

            // Closed only after Save, because DotNetZip reads the updated entry's content when the
            // archive is saved.
            xliffStream.Close();
        }

        /// <summary>
        /// Copies the entry into memory, loads it through a non-normalizing reader with whitespace
        /// preserved, and optionally records its namespace prefixes.
        /// </summary>
        internal static XDocument GetXDocument(ZipEntry entry, bool rememberPrefixes = false)
        {
            var stream = new MemoryStream();
            entry.Extract(stream);
            stream.Position = 0;
            XDocument document;
            using (var reader = XmlUtils.CreateNonNormalizingXmlReader(stream, XmlSettings.Reading))
            {
                document = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
            }
            stream.Close();
            if (rememberPrefixes)
            {
                // ToArray still works on the closed MemoryStream, so the prefixes are read from a
                // second copy of the same bytes.
                XmlPrefixes.Remember(document, new StreamReader(new MemoryStream(stream.ToArray())));
            }
            return document;
        }

        /// <summary>
        /// Exactly one entry ending in .xlf or .mqxliff must exist: for example, one .xlf plus one
        /// .mqxliff counts as two and throws. The extension check is case-sensitive, so .XLF does
        /// not match.
        /// </summary>
        private static ZipEntry GetXliffZipEntry(ZipFile zipFile)
        {
            var entries = zipFile.Eval();
            var xliffEntries = entries.Where(e => Path.GetExtension(e.FileName) == ".xlf").Eval();
            var memoqXliffEntries = entries.Where(e => Path.GetExtension(e.FileName) == ".mqxliff").Eval();

            if (xliffEntries.Count == 0 && memoqXliffEntries.Count == 0)
            {
                throw new FormatException("No xliff in xlz");
            }

            if (xliffEntries.Count + memoqXliffEntries.Count > 1)
            {
                throw new FormatException("More then one xliff in xlz");
            }

            // Only reached with exactly one match, so whichever list is non-empty holds it.
            return xliffEntries.Count > 0 ? xliffEntries.First() : memoqXliffEntries.First();
        }
    }
}
