/*
 * Exported through MEF as a check factory that builds the inconsistent-numbers check for a
 * language pair. It is gated by a global setting. For each pair it reads the source and target
 * culture number settings and derives a number format from each culture's decimal sign and group
 * separator. An optional formatting analyzer is shared with the number-formatting check. The
 * settings and ignores service stay with the factory, and the check receives only the values
 * resolved at creation time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Extensions;

namespace Soltenor.Formal.Checks.Numbers
{
    [Export(typeof(ICheckFactory))]
    internal class InconsistentNumbersCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        /// <summary>
        /// The property name is used as it stands in the settings model.
        /// </summary>
        public override bool IsActive => Settings.Formal.Numbers.InsconsistentNumbers.Value;

        [ImportingConstructor]
        public InconsistentNumbersCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            var sourceCultureSettings = Settings.GetCultureSettings(criteria.Languages.Source).Numbers;
            var targetCultureSettings = Settings.GetCultureSettings(criteria.Languages.Target).Numbers;
            // The analyzer is built only when number formatting is enabled. Otherwise the check
            // receives null and must run without it.
            var analyzer = Settings.Formal.Numbers.IsFormattingEnabled.Value
                ? NumberFormattingCheckFactory.CreateAnalyzer(Settings, criteria)
                : null;

            return new InconsistentNumbersCheck(
                Settings.Formal.Numbers,
                sourceCultureSettings,
                targetCultureSettings,
                criteria.Languages.Source.GetNumberFormat(sourceCultureSettings.DecimalSign.Value.ToString(), sourceCultureSettings.GroupSeparator.Value.ToString()),
                criteria.Languages.Target.GetNumberFormat(targetCultureSettings.DecimalSign.Value.ToString(), targetCultureSettings.GroupSeparator.Value.ToString()),
                _ignores,
                analyzer);
        }

        /// <summary>
        /// Lists the single error kind this check reports.
        /// </summary>
        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[]
            {
                ErrorKind.Formal.Numbers.InconsistentNumbersInSourceAndTarget.Id
            };
        }
    }
}
