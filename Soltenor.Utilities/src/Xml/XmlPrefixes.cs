using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Soltenor.Utilities.Xml
{
    /// <summary>
    /// Keeps the namespace prefixes a document was written with. LINQ to XML picks a prefix per
    /// namespace on save, so a namespace bound to two prefixes (or to the default and a prefix)
    /// comes back changed; <see cref="Remember"/> notes each element's and attribute's own prefix
    /// from the original text and <see cref="Save"/> writes them back with it.
    /// </summary>
    public static class XmlPrefixes
    {
        private sealed class Prefix
        {
            public readonly string Value;
            public Prefix(string value) { Value = value; }
        }

        public static void Remember(XDocument document, TextReader originalXml)
        {
            using (var enumerator = document.Descendants().GetEnumerator())
            using (var reader = XmlUtils.CreateNonNormalizingXmlReader(originalXml, XmlSettings.Reading))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || !enumerator.MoveNext())
                        continue;

                    var element = enumerator.Current;
                    element.AddAnnotation(new Prefix(reader.Prefix));
                    var attributes = element.Attributes().ToList();
                    for (var i = 0; i < attributes.Count && reader.MoveToNextAttribute(); i++)
                        attributes[i].AddAnnotation(new Prefix(reader.Prefix));
                    reader.MoveToElement();
                }
            }
        }

        public static void Save(XDocument document, XmlWriter writer)
        {
            var standalone = document.Declaration?.Standalone;
            if (standalone == "yes" || standalone == "no")
                writer.WriteStartDocument(standalone == "yes");
            else
                writer.WriteStartDocument();

            foreach (var node in document.Nodes())
                Write(node, writer);

            writer.WriteEndDocument();
        }

        private static void Write(XNode node, XmlWriter writer)
        {
            var element = node as XElement;
            var prefix = element?.Annotation<Prefix>();
            if (prefix == null)
            {
                // Nodes that were not in the original (or not elements) keep LINQ to XML's writing.
                node.WriteTo(writer);
                return;
            }

            writer.WriteStartElement(prefix.Value, element.Name.LocalName, element.Name.NamespaceName);
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    if (attribute.Name.Namespace == XNamespace.None)
                        writer.WriteAttributeString("", "xmlns", XNamespace.Xmlns.NamespaceName, attribute.Value);
                    else
                        writer.WriteAttributeString("xmlns", attribute.Name.LocalName, XNamespace.Xmlns.NamespaceName, attribute.Value);
                }
                else
                {
                    var attributePrefix = attribute.Annotation<Prefix>()?.Value;
                    if (attribute.Name.Namespace == XNamespace.None)
                        attributePrefix = "";
                    writer.WriteAttributeString(attributePrefix, attribute.Name.LocalName, attribute.Name.NamespaceName, attribute.Value);
                }
            }

            foreach (var child in element.Nodes())
                Write(child, writer);

            if (element.IsEmpty)
                writer.WriteEndElement();
            else
                writer.WriteFullEndElement();
        }
    }
}
