/*
 * Handles XML as text and configures readers for it. ParseAttributes finds name/value pairs with
 * AttributeRegex and resolves references in each value through EntityRegex and Decode. The two
 * character tests check names and content. CreateNonNormalizingXmlReader builds an XmlTextReader
 * and passes it to Wrap, which sets its options and puts the caller's settings over it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Soltenor.Utilities.Xml
{
    public static class XmlUtils
    {
        /// <summary>
        /// Group 1 is the name, which stops at whitespace, '=', '/' or '&gt;'. Group 2 is a
        /// double-quoted value and group 3 a single-quoted one. A value with no quotes does not
        /// match, so that attribute is skipped.
        /// </summary>
        private static readonly Regex AttributeRegex = new Regex(@"([^\s=/>]+)\s*=\s*(?:""([^""]*)""|'([^']*)')", RegexOptions.Compiled);
        /// <summary>
        /// Matches the five predefined entities and decimal or hexadecimal character references.
        /// Any other "&amp;name;" is left in the value as written.
        /// </summary>
        private static readonly Regex EntityRegex = new Regex(@"&(#x[0-9a-fA-F]+|#[0-9]+|lt|gt|amp|quot|apos);", RegexOptions.Compiled);

        /// <summary>
        /// Reads the name="value" pairs of a start tag's text between <paramref name="position"/>
        /// and position + length; values have their character references resolved.
        /// </summary>
        public static IDictionary<string, string> ParseAttributes(string text, int position, int length)
        {
            var attributes = new Dictionary<string, string>();
            // A zero or negative length returns the empty dictionary without any matching.
            if (length <= 0)
                return attributes;
            // Match(text, position, length) searches only that span, so text outside the tag is
            // never read.
            for (var m = AttributeRegex.Match(text, position, length); m.Success; m = m.NextMatch())
            {
                var value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                // When a name appears twice, the last value wins. For example, a="x &amp; y"
                // b='&#65;' gives a = "x & y" and b = "A".
                attributes[m.Groups[1].Value] = EntityRegex.Replace(value, Decode);
            }
            return attributes;
        }

        private static string Decode(Match entity)
        {
            var name = entity.Groups[1].Value;
            switch (name)
            {
                case "lt": return "<";
                case "gt": return ">";
                case "amp": return "&";
                case "quot": return "\"";
                case "apos": return "'";
            }
            // "#x41" is read as hex 0x41 and "#65" as decimal 65; both give "A". A code in the
            // surrogate range or above 0x10FFFF makes ConvertFromUtf32 throw, and so does a number
            // too big for int in int.Parse.
            var code = name.StartsWith("#x", StringComparison.Ordinal)
                ? int.Parse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(name.Substring(1), CultureInfo.InvariantCulture);
            return char.ConvertFromUtf32(code);
        }

        public static bool IsNameChar(char c)
        {
            // The colon is allowed as well, so prefixed names such as "xml:lang" pass character by
            // character.
            return XmlConvert.IsNCNameChar(c) || c == ':';
        }

        /// <summary>
        /// Characters XML 1.0 allows in content (surrogate halves count, as they come in pairs).
        /// </summary>
        public static bool IsXmlAcceptableChar(char c)
        {
            // Rejects control characters below 0x20 other than tab, LF and CR, and also rejects
            // 0xFFFE and 0xFFFF.
            return c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c <= 0xFFFD);
        }

        public static string GetAttributeValue(XElement element, XName attributeName)
        {
            return element.GetAttributeValue(attributeName);
        }

        public static XmlReader CreateNonNormalizingXmlReader(Stream stream, XmlReaderSettings settings)
        {
            // Uses the caller's name table when the settings have one, so the names read are
            // shared with it.
            return Wrap(new XmlTextReader(stream, settings.NameTable ?? new NameTable()), settings);
        }

        public static XmlReader CreateNonNormalizingXmlReader(TextReader textReader, XmlReaderSettings settings)
        {
            return Wrap(new XmlTextReader(textReader, settings.NameTable ?? new NameTable()), settings);
        }

        /// <summary>
        /// A text reader with normalization off keeps attribute line breaks and character
        /// references as written; the given settings apply on top of it.
        /// </summary>
        private static XmlReader Wrap(XmlTextReader reader, XmlReaderSettings settings)
        {
            reader.Normalization = false;
            reader.WhitespaceHandling = WhitespaceHandling.All;
            reader.DtdProcessing = settings.DtdProcessing;
            // With no resolver, external entities and DTDs named in the document are not fetched.
            reader.XmlResolver = null;
            // The caller's settings are cloned so they stay unchanged. CloseInput = true makes
            // disposing the returned reader close the inner XmlTextReader too.
            var wrapped = settings.Clone();
            wrapped.CloseInput = true;
            return XmlReader.Create(reader, wrapped);
        }
    }
}
