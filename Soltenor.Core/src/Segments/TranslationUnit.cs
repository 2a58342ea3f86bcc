/*
 * Pairs a source segment with a target segment and the match data of one translation unit. The
 * constructor points both segments back at this unit. Names, languages and paths are read from the
 * attached file when one is set, with fallbacks otherwise. Two units are equal when their file
 * path and position match, whatever the segments contain.
 */
using System;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments
{
    public class TranslationUnit: ITranslationUnit
    {
        public string Id { get; protected set; }
        public string Status { get; protected set; }
        public int Index { get; set; }
        /// <summary>
        /// One-based text form of Index: Index 0 gives "1".
        /// </summary>
        public virtual string Position { get { return (Index + 1).ToString(); } }
        public int MatchPercent { get; private set; }
        public string MatchText { get; private set; }
        public int? MaxLength { get; private set; }
        /// <summary>
        /// MatchText takes precedence. Otherwise the percent is shown, for example 75 becomes
        /// "75%".
        /// </summary>
        public string Match { get { return MatchText ?? MatchPercent + "%"; } }
    
        public ISegment Source { get; private set; }
        public ISegment Target { get; private set; }

        public IBlFile File { get; set; }

        public string FullFileName { get {return File == null ?  string.Empty : File.FullName; } }
        public string FileName { get { return File == null ? string.Empty: File.FileName; } }
        /// <summary>
        /// With no file attached, both sides report an unresolved language.
        /// </summary>
        public LanguagePair Languages { get { return File == null ? new LanguagePair(Language.Unresolved, Language.Unresolved) : File.Languages; } }
        public string Key { get; protected set; }
        public string Context { get; protected set; }
        public string ResourceName { get; private set; }

        public TranslationUnit(ISegment source, ISegment target, int matchPercent = 0, string id = null, string matchText = null, int? maxLength = null, string resourceName = null)
        {
            Id = id ?? string.Empty;
            MatchPercent = matchPercent;
            Source = source;
            Target = target;
            MatchText = matchText;
            MaxLength = maxLength;
            ResourceName = resourceName;
            Key = string.Empty;
            Context = string.Empty;
            // Both source and target must be non-null here, or construction fails.
            Source.Tu = this;
            Target.Tu = this;
        }

        public int GetWordCount()
        {
                // Counts words in the target segment only.
                return Target.GetWordCount();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            var unit = obj as TranslationUnit;
            if (unit == null)
            {
                return false;
            }

            // Units with no file are compared by position alone.
            return File?.FullName == unit.File?.FullName && Position.Equals(unit.Position, StringComparison.InvariantCulture);
        }

        public override int GetHashCode()
        {
            // Matches Equals: the file's full name and the position go into the hash, so equal
            // units hash alike.
            if (File == null)
            {
                return Position.GetHashCode();
            }
            return (File.FullName?.GetHashCode() ?? 0) ^ Position.GetHashCode();
        }
    }
}
