using Soltenor.Spelling.Checks.Extensions;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;

namespace Soltenor.Spelling.Checks.Engines.Implementations
{
    /// <summary>
    /// Base of the engines that look words up in dictionaries of an <see cref="IDictionariesService"/>:
    /// starting loads the dictionaries, stopping unloads them.
    /// </summary>
    internal abstract class BaseHunspellSpellingEngine : BaseSpellingEngine
    {
        protected readonly IDictionariesService _dictionariesService;

        protected BaseHunspellSpellingEngine(IDictionariesService dictionariesService)
        {
            _dictionariesService = dictionariesService;
        }

        protected override void StartInternal()
        {
            _dictionariesService.LoadDictionaries();
        }

        protected override void StopInternal()
        {
            _dictionariesService.UnloadDictionaries();
        }

        /// <summary>
        /// Suggestions are looked up only when asked for, and only for a misspelled word when the
        /// options ask for suggestions.
        /// </summary>
        protected override CheckSpellingResult CheckInternal(string word, SpellingOptions options)
        {
            var dictionary = _dictionariesService.GetDictionary(options.ToLanguageCriteria());
            var isCorrect = dictionary.FindWord(word);

            if (isCorrect || !options.ShouldGenerateSuggestions)
            {
                return new CheckSpellingResult(isCorrect);
            }

            return new CheckSpellingResult(false, () => dictionary.GetSuggestions(word));
        }
    }
}
