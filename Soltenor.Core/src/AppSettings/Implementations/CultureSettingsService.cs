/*
 * Loads a dictionary of culture-specific settings keyed by language code once, at construction,
 * from the application resource stream, and hands out clones of its entries. Lookups fall back to
 * the parent language when the exact code is missing. The available languages are the dictionary
 * keys resolved through the language service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Infrastructure.Services;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Serialization;

namespace Soltenor.Core.AppSettings.Implementations
{
    [Export(typeof(ICultureSettingsService))]
    internal class CultureSettingsService : ICultureSettingsService
    {
        private readonly IApplicationResourceService _applicationResourceService;
        private readonly ILanguageService _languageService;
        private readonly IJsonSerializationService _serializationService;
        private Dictionary<string, CultureSpecificSettings> _storageDictionary;

        [ImportingConstructor]
        public CultureSettingsService(IApplicationResourceService applicationResourceService, IJsonSerializationService serializationService, ILanguageService languageService)
        {
            _serializationService = serializationService;
            _applicationResourceService = applicationResourceService;
            _languageService = languageService;
            LoadCultureSettings();
        }

        /// <summary>
        /// Returns the result of Clone rather than the stored entry itself. The result is null when
        /// neither the language nor, if the fallback is allowed, its parent has an entry.
        /// </summary>
        public CultureSpecificSettings Get(Language language, bool returnParentIfNotExist = true)
        {
            if (!_storageDictionary.TryGetValue(language.Code, out var result) && returnParentIfNotExist)
            {
                // A code with no entry is looked up again under language.Parent.Code, and result
                // stays null if that lookup also misses.
                _storageDictionary.TryGetValue(language.Parent.Code, out result);
            }

            return (CultureSpecificSettings) result?.Clone();
        }

        public IEnumerable<Language> GetAvailableLanguages()
        {
            return _storageDictionary.Keys.Select(x => _languageService.Get(x, true));
        }

        private void LoadCultureSettings()
        {
            // The using block disposes the stream after deserialization, whether or not it
            // succeeds.
            using (var serializedCultureSettingsStream = _applicationResourceService.GetCultureSettings())
            {
                try
                {
                    _storageDictionary = _serializationService.Deserialized<Dictionary<string, CultureSpecificSettings>>(serializedCultureSettingsStream);
                }
                catch
                {
                }
            }
        }
    }
}
