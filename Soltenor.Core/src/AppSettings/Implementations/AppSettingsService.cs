/*
 * Keeps the settings container in force and gives each loaded container the same culture settings
 * service. The constructor wraps the lazily imported culture service so it is resolved on first
 * use, then loads an empty container so Settings is never null. Later Load calls swap in another
 * container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.AppSettings.Implementations
{
    /// <summary>
    /// Holds the settings in force: an empty container until a profile is loaded.
    /// </summary>
    [Export(typeof(IAppSettingsService))]
    internal class AppSettingsService : IAppSettingsService
    {
        private readonly ICultureSettingsService _cultureSettings;

        [ImportingConstructor]
        public AppSettingsService(Lazy<ICultureSettingsService> cultureSettings)
        {
            // The culture defaults are read only when first needed.
            _cultureSettings = new LazyCultureSettings(cultureSettings);
            Load(new SettingsContainer());
        }

        public ISettingsContainer Settings { get; private set; }

        /// <summary>
        /// The culture service is attached before Settings is replaced, so the new container
        /// already has it when it becomes visible through Settings.
        /// </summary>
        public void Load(ISettingsContainer settingsContainer)
        {
            settingsContainer.SetCultureSpecificService(_cultureSettings);
            Settings = settingsContainer;
        }

        public IEnumerable<Language> GetAvailableLanguages()
        {
            return _cultureSettings.GetAvailableLanguages();
        }

        /// <summary>
        /// Forwards each call to the Lazy value, so the real service is created on the first call
        /// rather than when the settings service is built.
        /// </summary>
        private sealed class LazyCultureSettings : ICultureSettingsService
        {
            private readonly Lazy<ICultureSettingsService> _service;

            public LazyCultureSettings(Lazy<ICultureSettingsService> service) => _service = service;

            public CultureSpecificSettings Get(Language language, bool returnParentIfNotExist = true) => _service.Value.Get(language, returnParentIfNotExist);

            public IEnumerable<Language> GetAvailableLanguages() => _service.Value.GetAvailableLanguages();
        }
    }
}
