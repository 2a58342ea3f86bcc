using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommonServiceLocator;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Data.Formats.Xliff.Ibm;
using Soltenor.Data.Formats.Xliff.Sdl;
using Soltenor.Data.Formats.Xliff.Txlf;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Xml;

namespace Soltenor.Data.Formats.Xliff.Default
{
    /// <summary>
    /// Reads XLIFF 1.1/1.2 units from a document root and writes edited targets back into it; the
    /// dialects (SDL, CrowdIn, XTM) derive from it.
    /// </summary>
    internal class XliffParser
    {
        private readonly XElement _xliff;
        protected readonly XliffNames Names;
        protected readonly ILanguageService _languageService;

        internal XliffParser(XElement xliff)
        {
            _xliff = xliff;
            Names = xliff.Name.Namespace == XliffNames.XliffNs12 ? XliffNames.Default : new XliffNames(xliff.Name.Namespace);
            _languageService = ServiceLocator.Current.GetInstance<ILanguageService>();
        }

        /// <summary>
        /// The parser of the first dialect that accepts the document, else the plain XLIFF parser.
        /// </summary>
        public static XliffParser Create(XElement xliff, string fileName)
        {
            if (SdlXliffParser.IsAcceptable(xliff))
                return new SdlXliffParser(xliff);
            if (CrowdInXliffParser.IsAcceptable(xliff))
                return new CrowdInXliffParser(xliff);
            if (XtmParser.IsAcceptable(xliff, fileName))
                return new XtmParser(xliff);
            return new XliffParser(xliff);
        }

        protected IEnumerable<XElement> Files => _xliff.Elements(Names.File);

        /// <summary>
        /// The languages of the first file element; a missing language is unresolved.
        /// </summary>
        public LanguagePair Languages
        {
            get
            {
                var file = Files.FirstOrDefault();
                return new LanguagePair(GetLanguage(file, Names.SourceLanguage), GetLanguage(file, Names.TargetLanguage));
            }
        }

        private Language GetLanguage(XElement file, XName attribute)
        {
            var code = file?.GetAttributeValue(attribute);
            return string.IsNullOrEmpty(code) ? Language.Unresolved : _languageService.Get(code);
        }

        public IList<ITranslationUnit> GetTranslationUnits()
        {
            return GetTuPositions().Select(ParseTu).ToList();
        }

        /// <summary>
        /// Writes the changed targets back; units pair with positions in document order, which is
        /// the order they were loaded in.
        /// </summary>
        public void UpdateTranslationUnits(IEnumerable<ITranslationUnit> tus)
        {
            foreach (var pair in GetTuPositions().ToList().Zip(tus, (pos, tu) => new { pos, tu }))
            {
                if (!pair.tu.Target.HasChanges)
                    continue;
                if (pair.pos.Target == null)
                    pair.pos.Target = CreateTarget(pair.pos);
                pair.pos.Target.ReplaceNodes(BuildTargetNodes(pair.tu));
                MarkTuModified(pair.pos);
            }
        }

        /// <summary>
        /// One position per trans-unit that is to be translated, or per seg mrk where the unit has
        /// a segmented seg-source; units inside groups are included.
        /// </summary>
        private IEnumerable<TuPosition> GetTuPositions()
        {
            foreach (var file in Files)
            {
                var originalFileName = file.GetAttributeValue(Names.Original);
                foreach (var tu in file.Elements(Names.Body).SelectMany(b => b.Descendants(Names.TransUnit)))
                {
                    if (tu.GetAttributeValue(Names.Translate) == "no")
                        continue;
                    var source = tu.Element(Names.Source);
                    var target = tu.Element(Names.Target);
                    var segments = tu.Element(Names.SegSource)?.Descendants(Names.Mrk).Where(IsSegmentMrk).ToList();
                    if (segments == null || segments.Count == 0)
                    {
                        if (source != null)
                            yield return new TuPosition(tu, source, target, originalFileName);
                        continue;
                    }

                    foreach (var segment in segments)
                    {
                        var mid = segment.GetAttributeValue(Names.Mid);
                        var targetSegment = target?.Descendants(Names.Mrk).FirstOrDefault(m => IsSegmentMrk(m) && m.GetAttributeValue(Names.Mid) == mid);
                        yield return new TuPosition(tu, segment, targetSegment, originalFileName);
                    }
                }
            }
        }

        private bool IsSegmentMrk(XElement mrk) => mrk.GetAttributeValue(Names.Mtype) == "seg";

        private XElement CreateTarget(TuPosition pos)
        {
            if (pos.Source.Name != Names.Mrk)
            {
                var target = new XElement(Names.Target);
                pos.Source.AddAfterSelf(target);
                return target;
            }

            var segmentedTarget = pos.Tu.Element(Names.Target);
            if (segmentedTarget == null)
            {
                segmentedTarget = new XElement(Names.Target);
                pos.Tu.Element(Names.SegSource).AddAfterSelf(segmentedTarget);
            }
            var mrk = new XElement(Names.Mrk, pos.Source.Attributes().Where(a => !a.IsNamespaceDeclaration));
            segmentedTarget.Add(mrk);
            return mrk;
        }

        protected virtual ITranslationUnit ParseTu(TuPosition pos)
        {
            return new TranslationUnit(ParseSegment(pos.Source, pos.OriginalFileName, false),
                ParseSegment(pos.Target, pos.OriginalFileName, true), 0, pos.Tu.GetAttributeValue(Names.Id));
        }

        /// <summary>
        /// A missing element gives an empty segment; only targets are editable.
        /// </summary>
        protected Segment ParseSegment(XElement segment, string originalFileName, bool isTarget)
        {
            var elements = segment == null ? Enumerable.Empty<SegmentElement>() : ParseNodes(segment.Nodes(), originalFileName);
            return new Segment(elements, isTarget, _languageService);
        }

        /// <summary>
        /// Text becomes text elements; g and mrk wrap their content between open and close tags;
        /// any other element is one standalone tag.
        /// </summary>
        protected IEnumerable<SegmentElement> ParseNodes(IEnumerable<XNode> nodes, string originalFileName)
        {
            foreach (var node in nodes)
            {
                if (node is XText text)
                {
                    yield return SegmentElementFactory.CreateText(text.Value);
                    continue;
                }
                if (!(node is XElement element))
                    continue;

                var id = element.GetAttributeValue(Names.Id) ?? element.GetAttributeValue(Names.Mid) ?? string.Empty;
                if (element.Name == Names.G || element.Name == Names.Mrk)
                {
                    yield return CreateOpenGTagElement(element, originalFileName, id);
                    foreach (var inner in ParseNodes(element.Nodes(), originalFileName))
                        yield return inner;
                    yield return CreateCloseGTagElement(element, originalFileName, id);
                }
                else
                {
                    yield return CreateTagElement(element, originalFileName, id);
                }
            }
        }

        protected virtual TagSegmentElement CreateTagElement(XElement tag, string originalFileName, string id)
        {
            var rawText = tag.SafeToString();
            return SegmentElementFactory.CreateTag(id, tag.Name.LocalName, rawText, rawText, TagKind.Standalone);
        }

        protected virtual TagSegmentElement CreateOpenGTagElement(XElement gTag, string originalFileName, string id)
        {
            return SegmentElementFactory.CreateTag(id, gTag.Name.LocalName, EmptyCopyText(gTag), EmptyCopyText(gTag), TagKind.Start);
        }

        protected virtual TagSegmentElement CreateCloseGTagElement(XElement gTag, string originalFileName, string id)
        {
            return SegmentElementFactory.CreateTag(id, gTag.Name.LocalName, EmptyCopyText(gTag), EmptyCopyText(gTag), TagKind.End);
        }

        /// <summary>
        /// The element with its attributes and without its content, e.g. &lt;g id="1" /&gt;.
        /// </summary>
        private static string EmptyCopyText(XElement element)
        {
            var copy = new XElement(element);
            copy.RemoveNodes();
            return copy.SafeToString();
        }

        protected virtual bool AreTagsMatched(TagSegmentElement opening, TagSegmentElement closing)
        {
            return opening.Id == closing.Id;
        }

        /// <summary>
        /// The target's nodes from its elements: text as text, each tag from its raw text, an
        /// opening tag and the closing tag it matches as one element around what lies between.
        /// </summary>
        protected virtual object[] BuildTargetNodes(ITranslationUnit tu)
        {
            return SegmentNodes.Build(tu.Target.GetAllElements(), AreTagsMatched);
        }

        /// <summary>
        /// Called for each unit whose target was written back; dialects mark the unit's state here.
        /// </summary>
        protected virtual void MarkTuModified(TuPosition tuPos)
        {
        }
    }
}
