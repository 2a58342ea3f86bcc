using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Infrastructure.Services.Interfaces;
using Soltenor.Spelling.ViewModels.Report;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Infrastructure.Services.Implementations
{
	[Export(typeof(ISpellingSuggestionService))]
	internal class SpellingSuggestionService : ISpellingSuggestionService
	{
		private readonly ConcurrentDictionary<string, SuggestionsViewModel> _cache;

		public SpellingSuggestionService()
		{
			_cache = new ConcurrentDictionary<string, SuggestionsViewModel>();
		}

		/// <summary>
		/// Cached by word and language: a later call for the same word in the same language reuses
		/// the first result and never invokes its suggestions delegate. The key is case-sensitive.
		/// </summary>
		public SuggestionsViewModel Get(string word, Language language, Func<List<string>> suggestions)
		{
			return _cache.GetOrAdd($"{word}_{language.Id}", (x) => new SuggestionsViewModel(suggestions()));
		}

		/// <summary>
		/// Needed after dictionary changes, otherwise stale suggestions persist for cached words.
		/// </summary>
		public void ClearCache()
		{
			_cache.Clear();
		}
	}
}
