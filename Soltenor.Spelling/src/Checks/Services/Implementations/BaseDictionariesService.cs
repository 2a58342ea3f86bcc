#region Usings
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;
#endregion

namespace Soltenor.Spelling.Checks.Services.Implementations
{
	/// <summary>
	/// Represents a base dictionaries service, which contains common logic for other services
	/// </summary>
	abstract class BaseDictionariesService : IDictionariesService
	{
		#region Fields

		/// <summary>
		/// Represents the collection of available dictionaries
		/// </summary>
		protected readonly ConcurrentDictionary<Language, HunspellDictionaryPath> _dictionaries;
		/// <summary>
		/// Represents the collection of created dictionary helpers
		/// </summary>
		protected readonly ConcurrentDictionary<Language, IDictionaryHelper> _helpers;

		/// <summary>
		/// Used to get settings of dictionaries
		/// </summary>
		protected readonly IConfigSettings _settings;
		/// <summary>
		/// Used to get system utils
		/// </summary>
		protected readonly ISystemUtils _systemUtils;
		/// <summary>
		/// Used to get info about languages
		/// </summary>
		protected readonly ILanguageService _languageService;
		/// <summary>
		/// Used to create dictionary helpers
		/// </summary>
		protected readonly IDictionaryHelperFactory _dictionaryHelperFactory;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="BaseDictionariesService"/> class
		/// </summary>
		/// <param name="settings">Used to get settings of dictionaries</param>
		/// <param name="systemUtils">Used to get system utils</param>
		/// <param name="languageService">Used to get info about languages</param>
		/// <param name="dictionaryHelperFactory">Used to create dictionary helpers</param>
		protected BaseDictionariesService(IConfigSettings settings,
			ISystemUtils systemUtils, 
			ILanguageService languageService,
			IDictionaryHelperFactory dictionaryHelperFactory)
		{
			_settings = settings;
			_systemUtils = systemUtils;
			_languageService = languageService;
			_dictionaryHelperFactory = dictionaryHelperFactory;

			// Both maps are keyed by Language and shared across threads. Lookups depend on
			// Language equality.
			_dictionaries = new ConcurrentDictionary<Language, HunspellDictionaryPath>();
			_helpers = new ConcurrentDictionary<Language, IDictionaryHelper>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads available dictionaries to dictionary service
		/// </summary>
		public abstract void LoadDictionaries();

		/// <summary>
		/// Unloads available dictionaries to dictionary service
		/// </summary>
		public virtual void UnloadDictionaries()
		{
			// Clearing the helpers makes the next GetDictionary build a new helper from whatever
			// LoadDictionaries adds.
			_dictionaries.Clear();
			_helpers.Clear();
		}

		/// <summary>
		/// Gets information about all available languages
		/// </summary>
		/// <returns>List with available <see cref="Language"/>s</returns>
		public IEnumerable<Language> GetAvailableLanguages()
		{
			// This is a snapshot of the keys. It includes child languages added through the parent
			// fallback in TryResolveDictionary.
			return _dictionaries.Keys;
		}

		/// <summary>
		/// Gets dictionary by criteria
		/// </summary>
		/// <param name="criteria">The criteria which contains language of dictionary 
		/// and data necessary for searching dictionary</param>
		/// <returns>An instance of <see cref="IDictionaryHelper"/> class</returns>
		public virtual IDictionaryHelper GetDictionary(SpellingLanguageCriteria criteria)
		{
			Func<Language, IDictionaryHelper> createAction;

			// This runs on every call, even when a helper is already cached, and it may add a
			// child-language entry.
			if(TryResolveDictionary(criteria.Language))
				createAction = x => CreateDictionaryHelper(criteria, _dictionaries[x]);
			else
				createAction = x => ResolveDictionary(criteria);

			// Helpers are cached per language only, so later criteria for the same language get
			// the first helper. Under contention the factory may run more than once, but only one
			// result is stored.
			return _helpers.GetOrAdd(criteria.Language, createAction);
		}

		/// <summary>
		/// Configures <see cref="IDictionaryHelper"/> by specified criteria
		/// </summary>
		/// <param name="criteria">The criteria which contains language of dictionary 
		/// and data necessary for searching dictionary</param>
		/// <returns>An instance of <see cref="IDictionaryHelper"/> class</returns>
		protected abstract IDictionaryHelper ResolveDictionary(SpellingLanguageCriteria criteria);

		/// <summary>
		/// Creates instance of <see cref="IDictionaryHelper"/> class
		/// </summary>
		/// <param name="paths">The paths where dictionary files is located</param>
		/// <returns>An instance of <see cref="IDictionaryHelper"/> class</returns>
		protected abstract IDictionaryHelper CreateDictionaryHelper(SpellingLanguageCriteria criteria,
			HunspellDictionaryPath paths);

		/// <summary>
		/// Gets dictionary name of specified language
		/// </summary>
		/// <param name="language">The language for which dictionary name should be determined</param>
		/// <returns>Dictionary name</returns>
		protected abstract string GetDictionaryName(Language language);

		/// <summary>
		/// Tries to resolve the dictionary of specified language
		/// </summary>
		/// <param name="language">The language value whose dictionary should be resolved</param>
		/// <returns>True if dictionary was resolved, false otherwise</returns>
		protected virtual bool TryResolveDictionary(Language language)
		{
			// A child culture without its own entry borrows its parent's dictionary. From then on
			// it is listed as available.
			if (_dictionaries.ContainsKey(language))
				return true;
			// If dictionary of child culture not resolved, but parent culture resolved - using dictionary of parent culture
			if (language.IsSameWithParent &&  _dictionaries.ContainsKey(language.Parent))
			{
				// The update delegate returns the existing value, so an entry added concurrently
				// is kept.
				_dictionaries.AddOrUpdate(language, _dictionaries[language.Parent],
						(x, y) => y);
				return true;
			}

			return false;
		}

		#endregion
	}
}
