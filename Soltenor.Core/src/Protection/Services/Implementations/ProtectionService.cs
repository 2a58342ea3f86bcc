/*
 * Answers whether a translation unit may be auto-fixed, edited or checked by combining its
 * protection status with the protection settings. A unit counts as protected when any rule from
 * the factory says so. The rule list is copied once in the constructor, while settings are read on
 * every call, so setting changes apply immediately. Each permission is granted when its
 * restricting setting is off or the unit is unprotected.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Protection.Rules.Interfaces;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Protection.Services.Implementations
{
    [Export(typeof(IProtectionService))]
    internal class ProtectionService : IProtectionService
    {
        private readonly IAppSettingsService _settingsService;
        private readonly List<ITranslationUnitProtectionRule> _protectionRules;

        [ImportingConstructor]
        public ProtectionService(IAppSettingsService settingsService, IProtectionRuleFactory protectionRuleFactory)
        {
            _settingsService = settingsService;
            _protectionRules = protectionRuleFactory.GetProtectionRules().ToList();
        }

        public bool IsAutoFixEnabled(ITranslationUnit unit)
        {
            return !_settingsService.Settings.Protection.DisallowAutoFix.Value || !IsProtected(unit);
        }

        public bool IsProtected(ITranslationUnit unit)
        {
            return _protectionRules.Any(x => x.IsProtected(unit));
        }

        /// <summary>
        /// Target editability is required in every case; the protection setting can only restrict
        /// editing further.
        /// </summary>
        public bool IsEditingEnabled(ITranslationUnit unit)
        {
            return unit.Target.IsEditable && (!_settingsService.Settings.Protection.DisallowManualEdit.Value || !IsProtected(unit));
        }

        /// <summary>
        /// With DoNotCheckProtectedSegments on and a protected unit, a Consistency check is still
        /// allowed when ReportConsistencyErrorsAnyway is on, while any other part type is refused.
        /// </summary>
        public bool IsCheckable(ITranslationUnit unit, CheckPartType partType)
        {
            return IsCheckable(partType) || (!_settingsService.Settings.Protection.DoNotCheckProtectedSegments.Value || !IsProtected(unit));
        }

        private bool IsCheckable(CheckPartType partType)
        {
            return partType == CheckPartType.Consistency && _settingsService.Settings.Protection.ReportConsistencyErrorsAnyway.Value;
        }
    }
}
