/*
 * Loads TTX documents into translation units and writes edited targets back into the same XML.
 * Each Tu's first Tuv becomes the source and its second Tuv the target, with df and ut elements
 * turned into tag elements. Saving pairs Tu elements with units by position, so each unit is
 * written to the Tu at its own index and any surplus on either side is left alone.
 */
namespace Soltenor.Data.Formats.Ttx
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using Soltenor.Core.Data.Files.BlFiles.Interfaces;
	using Soltenor.Core.Data.Files.Streamers.Implementations;
	using Soltenor.Core.Domain.Enums;
	using Soltenor.Core.Segments;
	using Soltenor.Utilities.Languages;
	using Soltenor.Utilities.Xml;

	/// <summary>
	/// TagEditor files: units are Tu elements holding a source and a target Tuv; ut elements are
	/// tags (their Type tells start, end or standalone), df elements wrap formatted text.
	/// </summary>
	public class TtxFileStreamer : XDocumentBlFileStreamer
	{
		private static readonly XName UserSettings = "UserSettings";
		private static readonly XName Tu = "Tu";
		private static readonly XName Tuv = "Tuv";
		private static readonly XName Df = "df";
		private static readonly XName Ut = "ut";

		protected override IBlFile LoadBlFileFromXDocument( XDocument xDocument, string fullName )
		{
			var settings = xDocument.Descendants( UserSettings ).FirstOrDefault();
			// Without a UserSettings element, or with an empty language attribute, that side of
			// the pair is Language.Unresolved.
			var languages = new LanguagePair( GetLanguage( settings, "SourceLanguage" ), GetLanguage( settings, "TargetLanguage" ) );
			// MatchPercent falls back to 0 when it is missing or not an integer; IsXu needs Origin
			// to be exactly "xu".
			var units = xDocument.Descendants( Tu ).Select( tu => new TtxTranslationUnit(
				ParseSegment( tu.Elements( Tuv ).FirstOrDefault(), false ),
				ParseSegment( tu.Elements( Tuv ).ElementAtOrDefault( 1 ), true ),
				int.TryParse( tu.GetAttributeValue( "MatchPercent" ), out var percent ) ? percent : 0,
				tu.GetAttributeValue( "Origin" ) == "xu" ) ).ToArray();
			return new TtxFile( units, languages, fullName, settings?.GetAttributeValue( "SettingsPath" ) );
		}

		private static Language GetLanguage( XElement settings, string attribute )
		{
			var code = settings?.GetAttributeValue( attribute );
			return string.IsNullOrEmpty( code ) ? Language.Unresolved : LanguageService.Get( code );
		}

		private static Segment ParseSegment( XElement tuv, bool isTarget )
		{
			return new Segment( tuv == null ? Enumerable.Empty<SegmentElement>() : ParseNodes( tuv.Nodes() ), isTarget, LanguageService );
		}

		private static IEnumerable<SegmentElement> ParseNodes( IEnumerable<XNode> nodes )
		{
			foreach ( var node in nodes )
			{
				if ( node is XText text )
				{
					yield return SegmentElementFactory.CreateText( text.Value );
					continue;
				}
				if ( !( node is XElement element ) )
					continue;

				if ( element.Name == Df )
				{
					// The emptied copy gives the df's raw text with its attributes only, and that
					// one text serves both the start and the end tag around its recursively parsed
					// content.
					var copy = new XElement( element );
					copy.RemoveNodes();
					var rawText = copy.SafeToString();
					yield return SegmentElementFactory.CreateTag( "df", rawText, rawText, TagKind.Start );
					foreach ( var inner in ParseNodes( element.Nodes() ) )
						yield return inner;
					yield return SegmentElementFactory.CreateTag( "df", rawText, rawText, TagKind.End );
					continue;
				}

				var type = element.GetAttributeValue( "Type" );
				// Only ut elements are split by Type into start and end; any other Type, and every
				// element that is neither df nor ut, becomes standalone.
				var kind = element.Name != Ut ? TagKind.Standalone : type == "start" ? TagKind.Start : type == "end" ? TagKind.End : TagKind.Standalone;
				var raw = element.SafeToString();
				yield return SegmentElementFactory.CreateTag( element.GetAttributeValue( "DisplayText" ) ?? element.Name.LocalName, raw, raw, kind );
			}
		}

		/// <summary>
		/// Units pair with the Tu elements in document order; a changed target replaces the
		/// target Tuv's content (a Tuv in the target language is added where there was none).
		/// </summary>
		protected override void UpdateXDocument( XDocument xDocument, IBlFile blFile )
		{
			var targetLanguage = xDocument.Descendants( UserSettings ).FirstOrDefault()?.GetAttributeValue( "TargetLanguage" );
			foreach ( var pair in xDocument.Descendants( Tu ).ToList().Zip( blFile.TranslationUnits, ( tu, unit ) => new { tu, unit } ) )
			{
				if ( !pair.unit.Target.HasChanges )
					continue;
				var target = pair.tu.Elements( Tuv ).ElementAtOrDefault( 1 );
				if ( target == null )
				{
					// A missing target Tuv is appended with Lang taken from UserSettings, or left
					// empty when UserSettings has none.
					target = new XElement( Tuv, new XAttribute( "Lang", targetLanguage ?? string.Empty ) );
					pair.tu.Add( target );
				}
				// Tags match on identical raw text and only df tags are containers, so each df
				// start and end pair read above becomes one df element again, while ut tags are
				// written as they stand.
				target.ReplaceNodes( SegmentNodes.Build( pair.unit.Target.GetAllElements(),
					( opening, closing ) => opening.RawText == closing.RawText,
					tag => tag.RawText.StartsWith( "<df" ) ) );
			}
		}
	}
}
