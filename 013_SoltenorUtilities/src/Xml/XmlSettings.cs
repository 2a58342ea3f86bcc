namespace Soltenor.Utilities.Xml
{
    public static class XmlSettings
    {
        /// <summary>
        /// These settings instances are shared, so a caller must clone them before changing a
        /// property.
        /// </summary>
        public static readonly System.Xml.XmlReaderSettings Reading = new System.Xml.XmlReaderSettings
        {
            CheckCharacters = false,
            XmlResolver = null,
            DtdProcessing = System.Xml.DtdProcessing.Parse
        };

        public static readonly System.Xml.XmlWriterSettings Writing = new System.Xml.XmlWriterSettings
        {
            CheckCharacters = false,
            CloseOutput = false,
            Indent = false,
            NewLineHandling = System.Xml.NewLineHandling.None
        };

        public static readonly System.Xml.XmlWriterSettings WritingElementOnly = new System.Xml.XmlWriterSettings
        {
            CheckCharacters = false,
            CloseOutput = false,
            Indent = false,
            NewLineHandling = System.Xml.NewLineHandling.None,
            OmitXmlDeclaration = true
        };
    }
}
