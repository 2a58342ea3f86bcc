/*
 * Exported through MEF as a check factory for number-sign checks, enabled by its own setting. For
 * each language pair it reads the number sign and the space-after flag from the source and target
 * culture settings. It passes them to a new NumberSignCheck together with the shared ignores
 * service.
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

namespace Soltenor.Formal.Checks.Numbers
{
    [Export(typeof(ICheckFactory))]
    internal class NumberSignCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        public override bool IsActive => Settings.Formal.Numbers.NumberSign.Value;

        [ImportingConstructor]
        public NumberSignCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The culture settings are looked up again for each value, and both sign and space
            // flag come from each language's Numbers section.
            var sourceSign = Settings.GetCultureSettings(criteria.Languages.Source).Numbers.NumberSign.Value;
            var targetSign = Settings.GetCultureSettings(criteria.Languages.Target).Numbers.NumberSign.Value;
            var requiredSourceSignSpace = Settings.GetCultureSettings(criteria.Languages.Source).Numbers.SignSpaceAfter.Value;
            var requiredTargetSignSpace = Settings.GetCultureSettings(criteria.Languages.Target).Numbers.SignSpaceAfter.Value;

            return new NumberSignCheck(sourceSign, targetSign, requiredSourceSignSpace, requiredTargetSignSpace, _ignores);
        }

        /// <summary>
        /// Lists the error kinds reported under this factory.
        /// </summary>
        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[]
            {
                ErrorKind.Formal.Numbers.PossibleIncorrectNumberSign.Id,
                ErrorKind.Formal.Numbers.IncorrectNumberSignSpaces.Id,
            };
        }
    }
}
