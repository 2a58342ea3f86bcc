namespace Soltenor.Data.Formats.Txt
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using Soltenor.Core.Data.Files.BlFiles.Implementations;
	using Soltenor.Core.Data.Files.BlFiles.Interfaces;
	using Soltenor.Core.Data.Files.Streamers.Implementations;
	using Soltenor.Core.Segments;
	using Soltenor.Utilities.Languages;

	/// <summary>
	/// Segmented bilingual text: each unit is written "{0&gt;source&lt;}match{&gt;target&lt;0}" and
	/// the text around the units is kept as it is. The file names no languages.
	/// </summary>
	public class TxtFileStreamer : TextBlFileStreamer
	{
		private static readonly Regex SegmentRegex = new Regex(@"\{0>(.*?)<\}(\d*)\{>(.*?)<0\}", RegexOptions.Singleline | RegexOptions.Compiled);

		public override IBlFile LoadTextBlFile(TextReader textReader, string fullName)
		{
			return new BlFile(fullName, ParseUnits(textReader.ReadToEnd(), LanguageService), LanguagePair.Unresolved);
		}

		/// <summary>
		/// The units of a segmented text, in order.
		/// </summary>
		internal static IList<ITranslationUnit> ParseUnits(string text, ILanguageService languageService)
		{
			return SegmentRegex.Matches(text).Cast<Match>()
				.Select(m => (ITranslationUnit)new TranslationUnit(
					new Segment(TagElementFactory.CreateElements(m.Groups[1].Value), false, languageService),
					new Segment(TagElementFactory.CreateElements(m.Groups[3].Value), true, languageService),
					int.TryParse(m.Groups[2].Value, out var percent) ? percent : 0))
				.ToList();
		}

		/// <summary>
		/// The start and length of each unit's target in a segmented text, in order.
		/// </summary>
		internal static IList<Group> GetTargets(string text)
		{
			return SegmentRegex.Matches(text).Cast<Match>().Select(m => m.Groups[3]).ToList();
		}

		/// <summary>
		/// Units pair with the original's segments in order; only a changed target is rewritten.
		/// </summary>
		public override void SaveTextBlFile(TextReader originFileReader, IBlFile loadedFile, TextWriter modifiedFileWriter)
		{
			var units = loadedFile.TranslationUnits;
			var index = 0;
			modifiedFileWriter.Write(SegmentRegex.Replace(originFileReader.ReadToEnd(), m =>
			{
				var unit = index < units.Count ? units[index++] : null;
				if (unit == null || !unit.Target.HasChanges)
					return m.Value;
				var target = m.Groups[3];
				return m.Value.Substring(0, target.Index - m.Index) + GetText(unit.Target) + m.Value.Substring(target.Index + target.Length - m.Index);
			}));
		}

		/// <summary>
		/// Tags are written as they were read (their raw text), text as it stands.
		/// </summary>
		internal static string GetText(ISegment segment)
		{
			var text = new StringBuilder();
			foreach (var element in segment.GetAllElements())
				text.Append(element is TagSegmentElement tag ? tag.RawText : element.Text);
			return text.ToString();
		}
	}
}
