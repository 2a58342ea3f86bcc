/*
 * Reads the content of a FlowDocument or a Paragraph as plain text or as an RTF string. Each
 * method builds a TextRange over the element's whole content.
 */
using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace Soltenor.Presentation.Extensions {

    public static class FlowDocumentExtensions {

        public static string GetRtf(this FlowDocument document) => ReadRtf(new TextRange(document.ContentStart, document.ContentEnd));

        public static string GetRtf(this Paragraph paragraph) => ReadRtf(new TextRange(paragraph.ContentStart, paragraph.ContentEnd));

        public static string GetText(this FlowDocument document) => new TextRange(document.ContentStart, document.ContentEnd).Text;

        public static string GetText(this Paragraph paragraph) => new TextRange(paragraph.ContentStart, paragraph.ContentEnd).Text;

        private static string ReadRtf(TextRange range) {
            using (var memoryStream = new MemoryStream()) {
                // When the range cannot be saved as RTF, the stream stays empty and an empty
                // string is returned.
                if (range.CanSave(DataFormats.Rtf)) {
                    range.Save(memoryStream, DataFormats.Rtf);
                }
                // Rewinds after writing; without this the reader would start at the end and read
                // nothing.
                memoryStream.Seek(0, SeekOrigin.Begin);
                using (var streamReader = new StreamReader(memoryStream)) {
                    return streamReader.ReadToEnd();
                }
            }
        }

    }

}
