/*
 * Parses and rebuilds SDL-flavoured XLIFF. The constructor first gathers tag display metadata from
 * each file header and then pre-renders every locked translation unit, so tag lookups made while
 * parsing locked sources already see the full metadata. During per-unit parsing, ElementsBuilder
 * walks the source and target inline markup recursively and asks the overridden tag factories for
 * elements; these prefer header metadata and fall back to the base parser when no record exists.
 * NodeBuilder runs the other way: it turns a target segment's elements back into XML, re-parsing
 * each tag's raw text and nesting g and mrk containers on a stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Data.Formats.Xliff.Default;
using Soltenor.Utilities.Xml;
using XliffNames = Soltenor.Data.Formats.Xliff.Default.XliffNames;

namespace Soltenor.Data.Formats.Xliff.Sdl {
    /// <summary>
    /// Metadata lookups are keyed by original file name, metadata element name and tag id, so equal
    /// tag ids in different file elements do not collide.
    /// </summary>
    internal class SdlXliffParser : XliffParser {
        /// <summary>
        /// Only trans-units whose id starts with this prefix are pre-rendered as locked content,
        /// and they are stored under that full prefixed id.
        /// </summary>
        private const string LockTuIdPrefix = "lockTU_";

        /// <summary>
        /// Each of these header children becomes its own record, so the start, end and placeholder
        /// definitions of one tag id are looked up separately.
        /// </summary>
        private static readonly XName[] CollectingMetadata = { XliffNames.SdlEpt, XliffNames.SdlBpt, XliffNames.SdlPh };


        private readonly Dictionary<XElement, string> _gTagRawTextCache = new Dictionary<XElement, string>();

        /// <summary>
        /// Add throws on a repeated trans-unit id, even when the repeats come from different file
        /// elements.
        /// </summary>
        private readonly Dictionary<string, TagSegmentElement> _lockedTuTags =
            new Dictionary<string, TagSegmentElement>();

        /// <summary>
        /// On duplicate keys the first record read is kept.
        /// </summary>
        private readonly Dictionary<MetaDataKey, MetaDataRecord> _metadata = new Dictionary<MetaDataKey, MetaDataRecord>();

        /// <summary>
        /// Metadata is collected before locked units, so any tag creation done while parsing locked
        /// sources can find header records.
        /// </summary>
        internal SdlXliffParser(XElement xliff) : base(xliff) {
            CollectMetadata();
            CollectLockedTranslationUnits();
        }

        /// <summary>
        /// Detection relies only on the SDL version attribute on the root element.
        /// </summary>
        public static bool IsAcceptable(XElement xliff)
        {
            return xliff.Attribute(XliffNames.SdlVersion) != null;
        }

        private void CollectMetadata() {
            foreach(var fileElement in Files) {
                var originalFileName = fileElement.Attribute(Names.Original)?.Value;
                // For every header tag definition with an id, each bpt/ept/ph child that has a
                // name attribute yields a record: short text is the first space-separated word of
                // that name and detailed text is the child's text content. For example, name="bold
                // font" gives short text "bold". Split always returns at least one item, so an
                // empty name gives an empty short text, which LookupMedata later replaces.
                var metadataRecords = 
                    from headerTag in fileElement.Elements(Names.Header)
                    from tagDefinitions in headerTag.Elements(XliffNames.SdlTagDefs)
                    from tag in tagDefinitions.Elements(XliffNames.SdlTag)
                    select new {tagDefinitions, tag} into b
                    let id = b.tag.Attribute(Names.Id)
                    where id != null
                    from col in from t in b.tag.Elements() where CollectingMetadata.Contains(t.Name) select t
                    let n = col.Attribute(Names.Name)
                    where n != null
                    select new MetaDataRecord(b.tag.Attribute(Names.Id).Value, 
                        col.Name, 
                        n.Value.Split(' ').FirstOrDefault() ?? string.Empty, 
                        col.Value);
                // Later duplicates are ignored rather than overwriting, so the first definition in
                // document order wins.
                foreach(var record in metadataRecords) {
                    var key = new MetaDataKey(originalFileName, record.Name, record.Id);
                    if(!_metadata.ContainsKey(key)) {
                        _metadata.Add(key, record);
                    }
                }
            }
        }

        private void CollectLockedTranslationUnits() {
            foreach(var file in Files) {
                // With no original attribute the cast yields null; MetaDataKey hashes and compares
                // null safely, so such files still share one key space.
                var originalFileName = (string)file.Attribute(Names.Original);
                // Descendants also reaches trans-units nested inside groups in the body.
                var translationUnits = from b in file.Elements(Names.Body).SelectMany(b => b.Descendants(Names.TransUnit))
                                       select b;
                foreach(var tu in translationUnits) {
                    var id = (string)tu.Attribute(XliffNames.Default.Id);
                    if (id == null || !id.StartsWith(LockTuIdPrefix))
                        continue;
                    var sourceXml = tu.Element(Names.Source);
                    if (sourceXml != null)
                    {
                        // The source is parsed once and rendered twice, in medium and long tag
                        // modes, to give the short and long display texts.
                        var elements = ParseNodes(sourceXml.Nodes(), originalFileName).ToList();
                        var shortText = GetLockedContentText(elements, TagMode.Medium);
                        var longText = GetLockedContentText(elements, TagMode.Long);
                        _lockedTuTags.Add(id, new TagSegmentElement(id, shortText, longText, string.Empty, TagKind.TranslatorNote));
                    }
                    else
                    {
                        // A locked unit without a source cannot be rendered, so construction of
                        // the whole parser fails.
                        throw new FormatException("Missing source in locked Tu");
                    }
                }
                
            }
        }

        /// <summary>
        /// Concatenates each element's text in the given mode and wraps it, so elements rendering
        /// "Hi" and "{1}" give "&lt;Lock&gt;Hi{1}&lt;/Lock&gt;".
        /// </summary>
        private static string GetLockedContentText(List<SegmentElement> elements, TagMode tagMode) {
            var content = string.Join(string.Empty, elements.Select(e => e.GetText(tagMode)));
            return $"<Lock>{content}</Lock>";
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException when the xid names no collected locked unit.
        /// Stored texts are reused, but the raw text comes from the current element and the kind is
        /// forced to Standalone.
        /// </summary>
        private TagSegmentElement GetLockedTag(string tagId, string rawText) {
            var record = _lockedTuTags[tagId];
            return SegmentElementFactory.CreateTag(record.Id, record.ShortText, record.LongText, rawText, TagKind.Standalone);
        }

        /// <summary>
        /// Returns null when no record matches, which callers use to fall back to the base
        /// factories. Empty short text falls back to the element's local name, and empty detailed
        /// text falls back to the element's full XML, including any children. For g elements the
        /// raw text is a childless copy, only the opening markup with attributes, because the
        /// children are parsed into separate elements between the open and close tags.
        /// </summary>
        private TagSegmentElement LookupMedata(XElement tag, MetaDataKey key, TagKind kind) {
            if (!_metadata.TryGetValue(key, out MetaDataRecord record))
                return null;
            string shortText = record.ShortText;
            if (string.IsNullOrWhiteSpace(shortText)) {
                shortText = tag.Name.LocalName;
            }

            string detailsText = record.DetailedText;
            string tagRawText = tag.SafeToString();
            if (string.IsNullOrWhiteSpace(detailsText)) {
                detailsText = tagRawText;
            }

            if (tag.Name == Names.G && !_gTagRawTextCache.TryGetValue(tag, out tagRawText)) {
                var tagCopy = new XElement(tag);
                tagCopy.RemoveNodes();
                tagRawText = tagCopy.ToString();
            }

            return SegmentElementFactory.CreateTag(key.Id, shortText, detailsText, tagRawText, kind);
        }

        /// <summary>
        /// Placeholders whose id starts with "locked" stand for a pre-rendered locked unit found
        /// through their xid. All other ids are looked up against the ph metadata records.
        /// </summary>
        protected override TagSegmentElement CreateTagElement(XElement tag, string originalFileName, string id) {
            if (id.StartsWith("locked")) {
                var tagId = (string)tag.Attribute("xid");
                if (tagId == null)
                    throw new FormatException("Tag representing locked content has no xid attribute");

                return GetLockedTag(tagId, tag.SafeToString());
            }
            var k = new MetaDataKey(originalFileName, XliffNames.SdlPh, id);
            return LookupMedata(tag, k, TagKind.Standalone) ?? base.CreateTagElement(tag, originalFileName, id);
        }

        /// <summary>
        /// The opening half of a g uses the bpt record with the same id, and the closing half in
        /// CreateCloseGTagElement uses the ept record.
        /// </summary>
        protected override TagSegmentElement CreateOpenGTagElement(XElement gTag, string originalFileName, string id) {
            var k = new MetaDataKey(originalFileName, XliffNames.SdlBpt, id);
            return LookupMedata(gTag, k, TagKind.Start) ?? base.CreateOpenGTagElement(gTag, originalFileName, id);
        }

        protected override TagSegmentElement CreateCloseGTagElement(XElement gTag, string originalFileName, string id) {
            var k = new MetaDataKey(originalFileName, XliffNames.SdlEpt, id);
            return LookupMedata(gTag, k, TagKind.End) ?? base.CreateCloseGTagElement(gTag, originalFileName, id);
        }

        /// <summary>
        /// Tags pair when the opening short text starts with the closing one or when the ids are
        /// equal. For example, "bold" opens and "b" closes even with different ids, and an empty
        /// closing short text matches any opening.
        /// </summary>
        protected override bool AreTagsMatched(TagSegmentElement opening, TagSegmentElement closing) {
            return opening.ShortText.StartsWith(closing.ShortText) || opening.Id == closing.Id;
        }

        /// <summary>
        /// The SDL segment definition is the seg-defs child whose id equals the source's mid. It
        /// stays null when there is no mid, no seg-defs element or no matching seg.
        /// </summary>
        protected override ITranslationUnit ParseTu(TuPosition pos) {
            var sourceSegment = ParseSourceSegment(pos);
            var targetSegment = ParseTargetSegment(pos);
            var id = pos.Tu.GetAttributeValue("id");

            var idAttr = pos.Source.Attribute(Names.Mid);
            var segElements = pos.Tu.Element(XliffNames.SdlSegDefs);
            XElement segElement = null;
            if (idAttr != null && segElements != null) {
                segElement = segElements.Elements(XliffNames.SdlSeg)
                    .FirstOrDefault(s => s.GetAttributeValue(Names.Id) == idAttr.Value);
            }

            return SdlXliffTranslationUnit.WithMetadata(sourceSegment, targetSegment, segElement, id);
        }

        /// <summary>
        /// The flag passed to the target segment is true only when ElementsBuilder saw no added or
        /// deleted tracking markers. The source segment always gets false.
        /// </summary>
        private Segment ParseTargetSegment(TuPosition pos) {
            var builder = new ElementsBuilder(pos.Target, pos.OriginalFileName, this);
            return new Segment(builder.Elements, !builder.HasTracking, _languageService);
        }

        private Segment ParseSourceSegment(TuPosition pos) {
            var builder = new ElementsBuilder(pos.Source, pos.OriginalFileName, this);
            return new Segment(builder.Elements, false, _languageService);
        }

        /// <summary>
        /// The cast throws if the unit was not produced by this parser. When the stack-based
        /// rebuild meets an end tag with no open container, the base builder is used instead.
        /// </summary>
        protected override object[] BuildTargetNodes(ITranslationUnit tu) {
            var sdlTu = (SdlXliffTranslationUnit) tu;
            try {
                var builder = new NodeBuilder(sdlTu, Names.G, Names.Mrk);
                return builder.Nodes.ToList().Cast<object>().ToArray();
            } catch(NodeBuildingException) {
                return base.BuildTargetNodes(tu).ToArray();
            }
        }

        /// <summary>
        /// Value-type key with content equality, so dictionary lookups match on file name, metadata
        /// name and id rather than on identity. The hash combines the three parts by multiplying by
        /// 397 and XOR-ing, treating null as 0.
        /// </summary>
        private struct MetaDataKey
        {
            private readonly string _originalFileName;
            private readonly XName _name;
            internal readonly string Id;

            public MetaDataKey(string originalFileName, XName name, string id)
            {
                _originalFileName = originalFileName;
                _name = name;
                Id = id;
            }

            /// <summary>
            /// The static object.Equals handles null fields on either side.
            /// </summary>
            private bool Equals(MetaDataKey other)
            {
                return Equals(other._originalFileName, _originalFileName) && Equals(other._name, _name) && Equals(other.Id, Id);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                // Requires the exact type, so boxed values of any other type compare unequal.
                if (obj.GetType() != typeof(MetaDataKey))
                    return false;
                return Equals((MetaDataKey) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    var result = _originalFileName?.GetHashCode() ?? 0;
                    result = (result * 397) ^ (_name != null ? _name.GetHashCode() : 0);
                    result = (result * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                    return result;
                }
            }
        }

        /// <summary>
        /// Header metadata entry: id, metadata element name, short text and detailed text.
        /// </summary>
        private struct MetaDataRecord
        {
            public readonly string Id;
            public readonly XName Name;
            public readonly string ShortText;
            public readonly string DetailedText;

            public MetaDataRecord(string id, XName name, string shortText, string detailedText)
            {
                Id = id;
                Name = name;
                ShortText = shortText;
                DetailedText = detailedText;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                if (obj.GetType() != typeof(MetaDataRecord))
                    return false;
                return Equals((MetaDataRecord) obj);
            }

            /// <summary>
            /// Names are compared by local name and by namespace, both as objects and as namespace
            /// strings.
            /// </summary>
            private bool Equals(MetaDataRecord other)
            {
                return string.Equals(other.Id, Id) 
                       && string.Equals(other.ShortText, ShortText) 
                       && string.Equals(other.DetailedText, DetailedText) 
                       && string.Equals(other.Name.LocalName, Name.LocalName) 
                       && other.Name.Namespace == Name.Namespace 
                       && string.Equals(other.Name.NamespaceName, Name.NamespaceName);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    var result = Id?.GetHashCode() ?? 0;
                    result = (result * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                    result = (result * 397) ^ (ShortText != null ? ShortText.GetHashCode() : 0);
                    result = (result * 397) ^ (DetailedText != null ? DetailedText.GetHashCode() : 0);
                    return result;
                }
            }
        }

        /// <summary>
        /// Flattens inline markup into segment elements in document order. A g element expands into
        /// an open tag, its parsed children and a close tag. An mrk is handled by its mtype, and
        /// any other element becomes a standalone tag through CreateTagElement, which may resolve
        /// locked content.
        /// </summary>
        private class ElementsBuilder {
            private readonly List<SegmentElement> _elements;
            private readonly SdlXliffParser _parser;
            private readonly XliffNames _names;
            private readonly string _originalFileName;

            public IEnumerable<SegmentElement> Elements => _elements;
            public bool HasTracking { get; private set; }

            public ElementsBuilder(XElement root, string originalFileName, SdlXliffParser parser) {
                _originalFileName = originalFileName;
                _parser = parser;
                _names = _parser.Names;
                HasTracking = false;
                _elements = new List<SegmentElement>();
                Parse(root.Nodes());
            }

            private void Parse(IEnumerable<XNode> nodes) {
                foreach(var node in nodes) {
                    // A text node is added and then fails the XElement test below, so it moves on.
                    // Comments and processing instructions are skipped silently.
                    if (node is XText textNode)
                    {
                        AddElement(new TextSegmentElement(textNode.Value));
                    }

                    if (!(node is XElement element))
                        continue;

                    if (element.Name == _names.Mrk) {
                        ParseMrk(element);
                        continue;
                    }

                    // Every non-mrk element must carry an id; its absence aborts parsing of the
                    // segment.
                    var id = element.GetAttributeValue(_names.Id);
                    if (id == null) {
                        throw new FormatException("Id attribute not found");
                    }

                    // Recursion between the open and close tags keeps nested g content in order
                    // inside its pair.
                    if (element.Name == _names.G) {
                        AddElement(_parser.CreateOpenGTagElement(element, _originalFileName, id));
                        Parse(element.Nodes());
                        AddElement(_parser.CreateCloseGTagElement(element, _originalFileName, id));
                    } else {
                        AddElement(_parser.CreateTagElement(element, _originalFileName, id));
                    }
                }
            }

            private void AddElement(SegmentElement element) {
                _elements.Add(element);
            }

            /// <summary>
            /// An mrk without an mtype throws. Added content is kept and marks tracking. Deleted
            /// content is dropped entirely but also marks tracking. Location markers and their
            /// content produce nothing. Any unrecognised mtype becomes a standalone tag whose id is
            /// the mid, or empty when the mid is absent.
            /// </summary>
            private void ParseMrk(XElement tag) {
                if (!TryGetMrkType(tag, out var mrkType)) {
                    throw new FileFormatException("Can't determine mrk type");
                }
                switch (mrkType) {
                    case MrkType.Comment:
                        CreateComment(tag);
                        break;
                    case MrkType.Added:
                        HasTracking = true;
                        Parse(tag.Nodes());
                        break;
                    case MrkType.Deleted:
                        HasTracking = true;
                        break;
                    case MrkType.Location:
                        break;
                    case MrkType.Unknown:
                        var id = tag.GetAttributeValue(_names.Mid) ?? string.Empty;
                        AddElement(_parser.CreateTagElement(tag, _originalFileName, id));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            private enum MrkType {
                Unknown,
                Location,
                Comment,
                Added,
                Deleted
            }

            /// <summary>
            /// Builds comment tags from the mrk's opening markup with children removed, used as raw
            /// text for every tag produced. The first '&lt;' in serialized XML is at 0, and the
            /// regex finds the first tag containing the local name that ends the string. A
            /// childless comment serializes as one self-closing tag that matches at 0 and becomes a
            /// single standalone tag. One with content matches only at its closing tag further in,
            /// so it becomes a start/end pair around its parsed children. A failed match also
            /// reports index 0 and takes the standalone path.
            /// </summary>
            private void CreateComment(XElement commentTag) {
                var commentXml = commentTag.ToString();
                var commentId = commentTag.GetAttributeValue(XliffNames.SdlNs + "cid");
                var startTagEnd = commentXml.IndexOf('<');
                var commentTagCopy = new XElement(commentTag);
                commentTagCopy.RemoveNodes();
                var foundText = commentTagCopy.SafeToString();
                var regexPattern = new StringBuilder();
                regexPattern.Append(@"<[^>]*?");
                regexPattern.Append(commentTag.Name.LocalName);
                regexPattern.Append(@"[^>]*?>$");
                if (Regex.Match(commentXml, regexPattern.ToString()).Index <= startTagEnd) {
                    var tag = new CommentTagSegmentElement(commentId, string.Empty, string.Empty,
                        foundText, TagKind.Standalone);
                    AddElement(tag);
                    return;
                }

                var startTag = new CommentTagSegmentElement(commentId, string.Empty, string.Empty,
                    foundText, TagKind.Start);
                var endTag = new CommentTagSegmentElement(commentId, string.Empty, string.Empty,
                    foundText, TagKind.End);
                AddElement(startTag);
                Parse(commentTag.Nodes());
                AddElement(endTag);
            }

            /// <summary>
            /// Returns false only for a non-mrk element or a missing mtype. Every other mtype value
            /// succeeds, and unrecognised values map to Unknown.
            /// </summary>
            private bool TryGetMrkType(XElement xElement, out MrkType type) {
                type = MrkType.Unknown;
                if (xElement.Name != _names.Mrk)
                    return false;
                var typeAttValue = xElement.GetAttributeValue(_names.Mtype);
                if (typeAttValue == null) {
                    return false;
                }

                switch (typeAttValue) {
                    case "x-sdl-comment":
                        type = MrkType.Comment;
                        break;
                    case "x-sdl-added":
                        type = MrkType.Added;
                        break;
                    case "x-sdl-deleted":
                        type = MrkType.Deleted;
                        break;
                    case "x-sdl-location":
                        type = MrkType.Location;
                        break;
                    default:
                        type = MrkType.Unknown;
                        break;
                }

                return true;
            }
        }

        /// <summary>
        /// The private constructor means instances come only from the factory method below.
        /// </summary>
        private class NodeBuildingException : Exception {
            private NodeBuildingException(string message) : base(message) {}

            public static NodeBuildingException WrongCommentAndGOrder() =>
                new NodeBuildingException("comments and g's are messed up");
        }

        /// <summary>
        /// Rebuilds target XML from the segment's elements under a synthetic root whose children
        /// become the result. Text elements become text nodes of their long text. Each tag's raw
        /// text is re-parsed, and g or mrk results are nested through a container stack while other
        /// tags are appended as leaves.
        /// </summary>
        private class NodeBuilder {
            private readonly List<SegmentElement> _elements;
            private readonly XName _gName;
            private readonly XName _mrkName;
            private readonly XElement _root;
            private readonly Stack<XElement> _containers;

            public IEnumerable<XNode> Nodes => _root.Nodes();

            public NodeBuilder(SdlXliffTranslationUnit tu, XName gName, XName mrkName) {
                _gName = gName;
                _mrkName = mrkName;
                _elements = tu.Target.GetAllElements().ToList();
                _root = new XElement("root");
                _containers = new Stack<XElement>();
                _containers.Push(_root);
                BuildNodes();
            }

            private void BuildNodes() {
                foreach(var el in _elements) {
                    if (!(el is TagSegmentElement tag)) {
                        AppendNode(new XText(el.GetText(TagMode.Long)));
                        continue;
                    }
                    var n = SegmentNodes.Parse(tag.RawText);
                    if (n.Name == _gName || n.Name == _mrkName) {
                        ProcessContainer(tag, n);
                    } else {
                        AppendNode(n);
                    }
                }
            }

            /// <summary>
            /// Start kinds push the parsed element, which has no children because its raw text was
            /// only the opening markup. End and Standalone kinds close the current container. If
            /// the top of the stack is the root, no container is open, and the exception makes
            /// BuildTargetNodes fall back to the base builder. For example, a start g, the text "x"
            /// and an end g give &lt;g&gt;x&lt;/g&gt; under the root.
            /// </summary>
            private void ProcessContainer(TagSegmentElement tag, XElement element) {
                if (tag.Kind == TagKind.End || tag.Kind == TagKind.Standalone) {
                    var containerName = _containers.Peek().Name;
                    if (containerName != _gName && containerName != _mrkName) {
                        throw NodeBuildingException.WrongCommentAndGOrder();
                    }

                    CloseContainer();
                    return;
                }

                OpenContainer(element);
            }

            private void AppendNode(XNode node) {
                _containers.Peek().Add(node);
            }

            private void OpenContainer(XElement container) {
                _containers.Push(container);
            }

            /// <summary>
            /// The earlier name check never lets the root be popped, so after a pop the stack still
            /// has a parent to receive the closed element.
            /// </summary>
            private void CloseContainer() {
                var c = _containers.Pop();
                _containers.Peek().Add(c);
            }
        }
    }
}
