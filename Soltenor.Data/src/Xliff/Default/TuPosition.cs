using System.Xml.Linq;

namespace Soltenor.Data.Formats.Xliff.Default
{
    /// <summary>
    /// Where one unit sits in the document: its trans-unit, the source (a source element or a seg
    /// mrk of seg-source), the matching target (null while there is none) and the file's original.
    /// </summary>
    internal class TuPosition
    {
        public TuPosition(XElement tu, XElement source, XElement target, string originalFileName)
        {
            Tu = tu;
            Source = source;
            Target = target;
            OriginalFileName = originalFileName;
        }

        public XElement Tu { get; }
        public XElement Source { get; }
        public XElement Target { get; set; }
        public string OriginalFileName { get; }
    }
}
