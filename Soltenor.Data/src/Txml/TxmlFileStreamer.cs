using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Implementations;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Xml;

namespace Soltenor.Data.Formats.Txml
{
	/// <summary>
	/// Wordfast TXML files: the root names the languages (locale, targetlocale), units are segment
	/// elements with a source and a target (its score is the match percent); inline elements are tags.
	/// </summary>
	public class TxmlFileStreamer : XDocumentBlFileStreamer
	{
		private static readonly XName SegmentName = "segment";
		private static readonly XName Source = "source";
		private static readonly XName Target = "target";

		protected override IBlFile LoadBlFileFromXDocument(XDocument xDocument, string fullName)
		{
			var root = xDocument.Root;
			var languages = new LanguagePair(GetLanguage(root.GetAttributeValue("locale")), GetLanguage(root.GetAttributeValue("targetlocale")));
			var units = root.Descendants(SegmentName).Select(segment => (ITranslationUnit)new TxmlTranslationUnit(
				ParseSegment(segment.Element(Source), false),
				ParseSegment(segment.Element(Target), true),
				int.TryParse(segment.Element(Target)?.GetAttributeValue("score"), out var score) ? score : 0,
				segment.GetAttributeValue("segmentId"))).ToList();
			return new BlFile(fullName, units, languages);
		}

		private static Language GetLanguage(string code)
		{
			return string.IsNullOrEmpty(code) ? Language.Unresolved : LanguageService.Get(code);
		}

		private static Segment ParseSegment(XElement element, bool isTarget)
		{
			var elements = element == null ? Enumerable.Empty<SegmentElement>() : element.Nodes().Select(ParseNode).Where(e => e != null);
			return new Segment(elements, isTarget, LanguageService);
		}

		private static SegmentElement ParseNode(XNode node)
		{
			if (node is XText text)
				return SegmentElementFactory.CreateText(text.Value);
			if (!(node is XElement element))
				return null;
			var raw = element.SafeToString();
			return SegmentElementFactory.CreateTag(element.GetAttributeValue("x") ?? string.Empty, element.Name.LocalName, raw, raw, TagKind.Standalone);
		}

		/// <summary>
		/// Units pair with the segment elements in document order; a changed target replaces the
		/// target's content (a target is added after the source where there was none).
		/// </summary>
		protected override void UpdateXDocument(XDocument xDocument, IBlFile blFile)
		{
			foreach (var pair in xDocument.Root.Descendants(SegmentName).ToList().Zip(blFile.TranslationUnits, (segment, unit) => new { segment, unit }))
			{
				if (!pair.unit.Target.HasChanges)
					continue;
				var target = pair.segment.Element(Target);
				if (target == null)
				{
					target = new XElement(Target);
					pair.segment.Element(Source).AddAfterSelf(target);
				}
				target.ReplaceNodes(SegmentNodes.Build(pair.unit.Target.GetAllElements(), (opening, closing) => false));
			}
		}
	}
}
