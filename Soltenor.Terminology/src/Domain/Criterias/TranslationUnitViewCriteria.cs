/*
 * Options that decide how a translation unit is viewed for term matching: whole-word matching,
 * case sensitivity and tag placement.
 */
namespace Soltenor.Terminology.Domain.Criterias
{
    public class TranslationUnitViewCriteria
    {
        public bool SourceByWholeWords { get; set; }

        public bool TargetByWholeWords { get; set; }

        /// <summary>
        /// Source words shorter than this are matched by whole words even when SourceByWholeWords
        /// is off.
        /// </summary>
        public int SourceByWholeWordsThreshold { get; set; }

        public bool IsSourceCaseSensitive { get; set; }

        public bool IsTargetCaseSensitive { get; set; }

        public bool TermsShouldBeInSameTags { get; set; }
    }
}
