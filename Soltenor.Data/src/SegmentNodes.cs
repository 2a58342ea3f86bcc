using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Xml;

namespace Soltenor.Data.Formats
{
    /// <summary>
    /// Turns a segment's elements back into XML nodes for the XML formats' write-back.
    /// </summary>
    internal static class SegmentNodes
    {
        /// <summary>
        /// Text elements become text, tags are read back from their raw text; an opening tag of a
        /// container and the closing tag that matches it become one element holding what lies
        /// between. A tag's
        /// own namespace declarations are dropped, so it takes the namespaces of the place it is
        /// written to.
        /// </summary>
        public static object[] Build(IEnumerable<SegmentElement> elements, Func<TagSegmentElement, TagSegmentElement, bool> areTagsMatched, Func<TagSegmentElement, bool> isContainer = null)
        {
            var root = new XElement("root");
            var open = new Stack<Tuple<TagSegmentElement, XElement>>();
            XElement Current() => open.Count == 0 ? root : open.Peek().Item2;

            foreach (var element in elements)
            {
                if (!(element is TagSegmentElement tag))
                {
                    Current().Add(new XText(element.Text));
                    continue;
                }

                if (tag.Kind == TagKind.Start && (isContainer == null || isContainer(tag)))
                {
                    open.Push(Tuple.Create(tag, Parse(tag.RawText)));
                }
                else if (tag.Kind == TagKind.End && open.Count > 0 && areTagsMatched(open.Peek().Item1, tag))
                {
                    var closed = open.Pop().Item2;
                    Current().Add(closed);
                }
                else
                {
                    Current().Add(Parse(tag.RawText));
                }
            }

            while (open.Count > 0)
            {
                var closed = open.Pop().Item2;
                Current().Add(closed);
            }

            return root.Nodes().ToArray<object>();
        }

        /// <summary>
        /// A tag's element from its raw text, without the namespace declarations the raw text
        /// carries, so that it is written with the prefixes declared in the document.
        /// </summary>
        public static XElement Parse(string rawText)
        {
            var element = rawText.ParseTagRawText();
            element.DescendantsAndSelf().Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            return element;
        }
    }
}
