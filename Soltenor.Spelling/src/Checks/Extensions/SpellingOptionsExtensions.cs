using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;

namespace Soltenor.Spelling.Checks.Extensions
{
    internal static class SpellingOptionsExtensions
    {
        /// <summary>
        /// The criteria a dictionary is chosen by: the options' language and alphabet.
        /// </summary>
        public static SpellingLanguageCriteria ToLanguageCriteria(this SpellingOptions options)
        {
            return new SpellingLanguageCriteria { Language = options.Language, Alphabet = options.Alphabet };
        }
    }
}
