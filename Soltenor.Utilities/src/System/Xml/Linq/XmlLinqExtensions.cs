namespace System.Xml.Linq
{
    public static class XmlLinqExtensions
    {
        /// <summary>
        ///     Returns attribute value if both element and attribute are exists, else null.
        /// </summary>
        /// <param name="element">Element that could be null.</param>
        /// <param name="attributeName">Name of the attribute in no namespace.</param>
        public static string GetAttributeValue(this XElement element, XName attributeName)
        {
            // The explicit string conversion of an XAttribute yields null for a missing attribute,
            // so both a null element and an absent attribute give null.
            return element != null ? (string) element.Attribute(attributeName) : null;
        }

        /// <summary>
        ///     Returns attribute value if both element and attribute are exists, else <paramref name="fallbackValue" />.
        /// </summary>
        /// <param name="element">Element that could be null.</param>
        /// <param name="attributeName">Name of the attribute in no namespace.</param>
        /// <param name="fallbackValue">If the element or attribute are null, this value will be returned.</param>
        public static string GetAttributeValue(this XElement element, XName attributeName, string fallbackValue)
        {
            var attrValue = element != null
                ? (string) element.Attribute(attributeName)
                : null;
            // An attribute that is present but empty is returned as the empty string, not replaced
            // by the fallback.
            return attrValue ?? fallbackValue;
        }

        /// <summary>
        /// Get the value of a XML attribute and convert it using an inline factory method.
        /// If the factory fails, 
        /// The value of <paramref name="fallbackValue"/> will be returned.
        /// </summary>
        /// <param name="element">Element that could be null.</param>
        /// <param name="attributeName">Name of the attribute in no namespace.</param>
        /// <param name="factory">Will be used to convert the string value of the attribute.</param>
        /// <param name="fallbackValue">If operation will fail, this value will be returned.</param>
        public static T GetAttributeValue<T>(this XElement element, XName attributeName, Func<string, T> factory,
            T fallbackValue)
        {
            // The factory is called even when the element or attribute is missing, so it receives
            // null and must handle or throw on it.
            var attrValue = GetAttributeValue(element, attributeName);
            try
            {
                return factory(attrValue);
            }
            catch
            {
                return fallbackValue;
            }
        }
    }
}
