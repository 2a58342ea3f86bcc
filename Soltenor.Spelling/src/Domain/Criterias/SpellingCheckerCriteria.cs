/*
 * Pairs a spelling engine type with a language as a settable criteria object.
 */
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Domain.Criterias
{
	public class SpellingCheckerCriteria
	{
        public SpellingEngineType EngineType { get; set; }
        public Language Language { get; set; }
	}
}
