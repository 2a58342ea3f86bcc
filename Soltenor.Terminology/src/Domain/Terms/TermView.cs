/*
 * Keeps a glossary term beside a normalized copy used for comparison. The constructor copies the
 * language ids and reference glossary, then runs the source term and every correct and forbidden
 * translation through NormalizedTerm. Each side is lowercased only when it is not case sensitive.
 */
using Soltenor.Core.AppSettings.Models;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Terminology.Domain.Terms
{
    public class TermView
    {
        public Term Origin { get; private set; }

        public Term Normalized { get; private set; }

        public TermView(Term origin, bool isSourceCaseSensitive, bool isTargetCaseSensitive)
        {
            Origin = origin;

            //Normalized term

            var lowercaseSource = !isSourceCaseSensitive;
            var lowercaseTarget = !isTargetCaseSensitive;

            Normalized = new Term
            {
                SourceLanguageId = origin.SourceLanguageId,
                TargetLanguageId = origin.TargetLanguageId,

                SourceTerm = NormalizedTerm(origin.SourceTerm, lowercaseSource),

                CorrectTranslations = new List<string>(origin.CorrectTranslations.Select(x => NormalizedTerm(x, lowercaseTarget))),
                ForbiddenTranslations = new List<string>(origin.ForbiddenTranslations.Select(x => NormalizedTerm(x, lowercaseTarget))),

                ReferenceGlossary = origin.ReferenceGlossary,
            };
        }

        /// <summary>
        /// Trim runs before TrimEnd, so trailing spaces cannot shield punctuation: if the earlier
        /// steps leave "Stop!? ", Trim gives "Stop!?" and TrimEnd gives "Stop". Every trailing '.',
        /// '!' or '?' is removed, not just one.
        /// </summary>
        private static string NormalizedTerm(string value, bool toLower)
        {
            //Normalized, trimmed, multiple removed, trailing punctuation removed.
            var result = value.NormalizedSpaces().RemoveMultipleSpaces().Trim().TrimEnd('.','!','?' ); 

            // Lowercasing uses invariant rules, not the term language's culture.
            return toLower ? result.ToLowerInvariant() : result;
        }
    }
}
