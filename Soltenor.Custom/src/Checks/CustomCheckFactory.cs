/*
 * Builds custom checks from the current application settings and is exported through MEF as a
 * check factory for the custom part. IsActive reads the custom-check switch from settings each
 * time it is queried. The search manager and language service given to the importing constructor
 * are passed unchanged to every check it creates.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Core.Domain.Enums;
using Soltenor.Utilities;
using Soltenor.Utilities.Languages;

namespace Soltenor.Custom.Checks
{
    // ReSharper disable once ClassNeverInstantiated.Global
    /// <inheritdoc />
    [Export(typeof(ICheckFactory))]
    public class CustomCheckFactory : BaseCheckFactory
    {
        private readonly ISearchManager _searchManager;
        private readonly ILanguageService _languageService;

        /// <inheritdoc />
        public override CheckPartType PartType => CheckPartType.Custom;

        /// <inheritdoc />
        public override bool IsActive => _settingsService.Settings.Custom.IsCustomCheckEnabled.Value;

        /// <inheritdoc />
        [ImportingConstructor]
        public CustomCheckFactory(IAppSettingsService settingsService, ISearchManager searchManager, ILanguageService languageService) :
            base(settingsService)
        {
            _searchManager = searchManager;
            _languageService = languageService;
        }

        /// <inheritdoc />
        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The entry list is read from settings and filtered on each call, so a new check sees
            // the current settings; entries that are switched off or fail IsValidEntry are left
            // out.
            return new CustomCheck(
                _settingsService.Settings.Custom.Entries.Value.Where(x => x.IsActive.Value && x.IsValidEntry()).ToList(),
                _searchManager,
                _languageService
            );
        }
    }
    
}
