/*
 * Loads and saves text-based files through IBlFileStreamer. It picks an encoding first, then hands
 * a reader to abstract hooks. EncodingUtility detects the encoding from the stream, with a
 * fallback chosen from the file name. XDocumentBlFileStreamer narrows the hooks to XML. Loading
 * parses an XDocument and builds the file from it. Saving re-parses the original file, lets the
 * subclass update that tree and writes it out. When PreservePrefixes is on, XmlPrefixes records
 * prefix information from the original text and uses it when writing.
 */
using System;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Xml;
using Soltenor.Utilities.Languages;
using CommonServiceLocator;
using Soltenor.Utilities.Texts;

namespace Soltenor.Core.Data.Files.Streamers.Implementations
{
    public abstract class TextBlFileStreamer : IBlFileStreamer
    {
        /// <summary>
        /// Resolved once, when the type is first initialised, from the current CommonServiceLocator
        /// locator, so the locator must be set up before any streamer class is first used.
        /// </summary>
        protected static readonly ILanguageService LanguageService = ServiceLocator.Current.GetInstance<ILanguageService>();

        public abstract IBlFile LoadTextBlFile(TextReader textReader, string fullName);

        public abstract void SaveTextBlFile(TextReader originFileReader, IBlFile loadedFile, TextWriter modifiedFileWriter);

        IBlFile IBlFileStreamer.LoadBlFile(Stream fileStream, string fileName)
        {
            // The encoding is chosen before the reader is built, so the reader decodes with it.
            // For example, "notes.TXT" with nothing detected reads as Windows-1252.
            var encoding = DetectXmlEncoding(fileStream, GetFallbackEncoding(fileName));
            var textReader = CreateTextReader(fileStream, encoding);
            return LoadTextBlFile(textReader, fileName);
        }

        /// <summary>
        /// Virtual so subclasses can supply their own reader. It serves both for loading and for
        /// reading the original file during save.
        /// </summary>
        protected virtual TextReader CreateTextReader(Stream fileStream, Encoding encoding)
        {
            return new StreamReader(fileStream, encoding);
        }

        /// <summary>
        /// Files ending in .txt fall back to Windows-1252; all others to UTF-8 when detection finds
        /// nothing. Load and save use the same fallback, so a file is written as it was read.
        /// </summary>
        private static Encoding GetFallbackEncoding(string fileName)
        {
            return fileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? Encoding.GetEncoding(1252) : Encoding.UTF8;
        }

        private static Encoding DetectXmlEncoding(Stream fileStream, Encoding fallbackEncoding = null)
        {
            // A null fallback becomes UTF-8, so callers may omit it.
            return EncodingUtility.DetectEncoding(fileStream, fallbackEncoding ?? Encoding.UTF8);
        }


        void IBlFileStreamer.SaveBlFile(Stream originFileStream, IBlFile loadedFile, Stream modifedFileStream)
        {
            // The encoding is taken from the original file on disk, and the writer below uses the
            // same one, so the saved copy keeps the original's encoding.
            var encoding = DetectXmlEncoding(originFileStream, GetFallbackEncoding(loadedFile.FullName));
            // Both using blocks dispose reader and writer after SaveTextBlFile returns. Disposing
            // the StreamWriter flushes its buffered text into the modified stream and closes that
            // stream.
            using (var originFileReader = CreateTextReader(originFileStream, encoding))
            using (var modifiedFileWriter = new StreamWriter(modifedFileStream, encoding))
            {
                SaveTextBlFile(originFileReader, loadedFile, modifiedFileWriter);
            }
        }
    }

    public abstract class XDocumentBlFileStreamer : TextBlFileStreamer
    {
        protected abstract IBlFile LoadBlFileFromXDocument(XDocument xDocument, string fullName);

        protected abstract void UpdateXDocument(XDocument xDocument, IBlFile blFile);

        /// <summary>
        /// Sealed, so XML subclasses implement only LoadBlFileFromXDocument and UpdateXDocument.
        /// </summary>
        public sealed override IBlFile LoadTextBlFile(TextReader textReader, string fullName)
        {
            var xDocument = LoadXDocument(textReader);
            return LoadBlFileFromXDocument(xDocument, fullName);
        }

        public sealed override void SaveTextBlFile(TextReader originFileReader, IBlFile loadedFile, TextWriter modifiedFileWriter)
        {
            // Saving starts from the original file's tree rather than a new one, so anything
            // UpdateXDocument leaves alone is written back as read.
            var xDocument = PreservePrefixes ? LoadXDocumentWithPrefixes(originFileReader) : LoadXDocument(originFileReader);
            UpdateXDocument(xDocument, loadedFile);
            SaveXDocument(xDocument, modifiedFileWriter);
        }

        protected virtual bool PreservePrefixes { get { return false; } }

        private XDocument LoadXDocumentWithPrefixes(TextReader textReader)
        {
            // The text is read once into a string because it is parsed twice, into the XDocument
            // and by XmlPrefixes, and a TextReader cannot be rewound.
            var xml = textReader.ReadToEnd();
            var doc = LoadXDocument(new StringReader(xml));
            XmlPrefixes.Remember(doc, new StringReader(xml));
            return doc;

        }

        protected virtual XDocument LoadXDocument(TextReader textReader)
        {
            using (var xmlReader = XmlUtils.CreateNonNormalizingXmlReader(textReader, XmlSettings.Reading))
            {
                // PreserveWhitespace keeps whitespace text nodes in the tree, so spacing between
                // elements survives a load and save.
                return XDocument.Load(xmlReader, LoadOptions.PreserveWhitespace);
            }
        }

        protected virtual void SaveXDocument(XDocument xDocument, TextWriter textWriter)
        {
            var settings = XmlSettings.Writing;
            using (var xmlWriter = XmlWriter.Create(textWriter, settings))
            {
                // This must match the load path: prefixes are only remembered by
                // LoadXDocumentWithPrefixes, which runs only when PreservePrefixes is true.
                if (PreservePrefixes)
                {
                    XmlPrefixes.Save(xDocument, xmlWriter);
                }
                else
                {
                    xDocument.Save(xmlWriter);
                }
            }
        }
    }
}
