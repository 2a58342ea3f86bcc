/*
 * Shared reader and writer settings. Reading skips character checks, resolves no external
 * resources and parses DTDs. Writing skips character checks, does not indent, writes newlines
 * unchanged and leaves the output stream open when the writer closes.
 */
namespace Soltenor.Utilities.Xml
{
    public static class XmlSettings
    {
        public static readonly global::System.Xml.XmlReaderSettings Reading = new global::System.Xml.XmlReaderSettings
        {
            CheckCharacters = false,
            XmlResolver = null,
            DtdProcessing = global::System.Xml.DtdProcessing.Parse
        };

        public static readonly global::System.Xml.XmlWriterSettings Writing = new global::System.Xml.XmlWriterSettings
        {
            CheckCharacters = false,
            CloseOutput = false,
            Indent = false,
            NewLineHandling = global::System.Xml.NewLineHandling.None
        };

        /// <summary>
        /// Same as Writing but with no XML declaration, so output starts directly with the element.
        /// </summary>
        public static readonly global::System.Xml.XmlWriterSettings WritingElementOnly = new global::System.Xml.XmlWriterSettings
        {
            CheckCharacters = false,
            CloseOutput = false,
            Indent = false,
            NewLineHandling = global::System.Xml.NewLineHandling.None,
            OmitXmlDeclaration = true
        };
    }
}
