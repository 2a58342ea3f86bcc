/*
 * Reads and writes XLIFF files held as XML trees. Loading builds an XliffParser over the document
 * root and wraps its translation units and languages in a BlFile. Saving builds a new parser over
 * the same root and writes the BlFile's units back into that tree.
 */
using System.Xml.Linq;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Implementations;
using Soltenor.Core.Segments;

namespace Soltenor.Data.Formats.Xliff.Default
{
    public class XliffBlFileStreamer : XDocumentBlFileStreamer
    {
        protected override bool PreservePrefixes
        {
            get { return true; }
        }

        protected override IBlFile LoadBlFileFromXDocument(XDocument xDocument, string fullName)
        {
            var xliffParser = XliffParser.Create(xDocument.Root, fullName);
            return new BlFile(fullName, xliffParser.GetTranslationUnits(), xliffParser.Languages);
        }

        protected override void UpdateXDocument(XDocument xDocument, IBlFile blFile)
        {
            // A fresh parser is created here, so nothing from loading carries over; the file's own
            // FullName takes the place of the fullName given at load time.
            XliffParser.Create(xDocument.Root, blFile.FullName).UpdateTranslationUnits(blFile.TranslationUnits);
        }
    }
}
