/*
 * Base class for protection rules. It keeps the settings service and exposes the file-filter
 * protection settings through Settings, which reads through the service on every access so
 * subclasses see current values. Subclasses decide protection by overriding IsProtected.
 */
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters;
using Soltenor.Core.Protection.Rules.Interfaces;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Protection.Rules.Implementations
{
    public abstract class BaseProtectionRule : ITranslationUnitProtectionRule
    {
        private readonly IAppSettingsService _settingsService;

        protected FileFilterSettings Settings => _settingsService.Settings.Protection.FileFilterSettings;

        protected BaseProtectionRule(IAppSettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public abstract bool IsProtected(ITranslationUnit unit);
    }
}
