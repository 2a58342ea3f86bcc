/*
 * A translation unit that pairs Source and Target segments with an id, status, position, match
 * percent, match text, key, context, owning file and language pair. Index and File are the only
 * settable members.
 */
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments
{
    public interface ITranslationUnit
	{
		string Id { get; }
		string Status { get; }
		int Index { get; set; }
		string Position { get; }
		int MatchPercent { get; }

		ISegment Source { get; }
		ISegment Target { get; }

		string FullFileName { get; }
		string FileName { get; }
		IBlFile File { get; set; }

		LanguagePair Languages { get; }

		string Key { get; }
		string Context { get; }
		string MatchText { get; }
		string Match { get; }
		int? MaxLength { get; }
		string ResourceName { get; }

		int GetWordCount();
	}
}
