/*
 * Caches spell-check results per word and language, and leaves the actual check, the start and
 * stop work and the language queries to subclasses. Start runs the subclass hook before marking
 * the engine started. Stop runs its hook, empties the cache and then clears the flag. Check takes
 * the suggestion setting from the options before it looks in the cache.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Soltenor.Spelling.Checks.Engines.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Engines.Implementations
{
    /// <summary>
    /// Base implementation of <see cref="ISpellingEngine"/>
    /// </summary>
    internal abstract class BaseSpellingEngine : ISpellingEngine
    {
        /// <summary>
        /// Set only after StartInternal returns without throwing, and cleared as the last step of
        /// Stop.
        /// </summary>
        protected bool _isStarted;
        protected ConcurrentDictionary<string, CheckSpellingResult> _cache;

        public abstract string EngineName { get; }
        public abstract SpellingEngineType EngineType { get; }
        public bool SuggestionEnabled
        {
            get => _suggestionEnabled;
            set
            {
                if (_suggestionEnabled != value)
                {
                    _suggestionEnabled = value;
                    // The cache key holds no suggestion setting, so results computed under the old
                    // setting are dropped here rather than reused.
                    _cache.Clear();
                }
            }
        }
        private bool _suggestionEnabled = true;

        protected BaseSpellingEngine()
        {
            _cache = new ConcurrentDictionary<string, CheckSpellingResult>();
        }

        public void Start()
        {
            StartInternal();
            _isStarted = true;
        }

        public void Stop()
        {
            StopInternal();
            _cache.Clear();
            _isStarted = false;
        }

        public virtual CheckSpellingResult Check(string word, SpellingOptions options)
        {
            SuggestionEnabled = options.ShouldGenerateSuggestions;
            // On a miss, CheckInternal computes the result. Under concurrent calls for the same
            // key, ConcurrentDictionary may run the factory more than once but keeps only one
            // result.
            return _cache.GetOrAdd(GetCacheKey(word, options), x => CheckInternal(word, options));
        }

        protected static string GetCacheKey(string word, SpellingOptions options)
        {
            // Only the word and the language Id form the key. The word "test" checked in two
            // languages gets two entries, while changes to any other option reuse the cached
            // result.
            return $"{word}_{options.Language.Id}";
        }

        protected abstract void StartInternal();
        protected abstract void StopInternal();
        public abstract IEnumerable<Language> GetAvailableLanguages();
        public abstract ResolveSpellingLanguageResult CheckSpellingAvailability(Language language);

        protected abstract CheckSpellingResult CheckInternal(string word, SpellingOptions options);
    }
}
