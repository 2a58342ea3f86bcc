using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Soltenor.Utilities.Xml
{
    public static class XElementExtensions
    {
        /// <summary>
        /// The element's XML as written, without character checking, so characters XML forbids
        /// do not throw as they do in ToString().
        /// </summary>
        public static string SafeToString(this XElement element)
        {
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, XmlSettings.WritingElementOnly))
                {
                    element.WriteTo(writer);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Reads a tag's stored raw text back into an element; a start tag left open ("&lt;g id='1'&gt;")
        /// is read as empty.
        /// </summary>
        public static XElement ParseTagRawText(this string rawText)
        {
            var text = rawText.Trim();
            if (!text.StartsWith("</") && !text.EndsWith("/>") && text.IndexOf('>') == text.Length - 1)
                text = text.Substring(0, text.Length - 1) + "/>";
            using (var reader = XmlReader.Create(new StringReader(text), XmlSettings.Reading))
            {
                return XElement.Load(reader, LoadOptions.PreserveWhitespace);
            }
        }
    }
}
