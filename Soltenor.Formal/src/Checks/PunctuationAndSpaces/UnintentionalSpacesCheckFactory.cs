/*
 * Exported through MEF as an ICheckFactory; it builds an UnintentionalSpacesCheck when the
 * LeadingAndTrailingSpaces setting is on. The check is configured only by the global as-in-source
 * flag, so the criteria's languages play no part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    [Export(typeof(ICheckFactory))]
    internal class UnintentionalSpacesCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _customIgnoresService;

        public override bool IsActive => Settings.Formal.Punctuations.LeadingAndTrailingSpaces.Value;

        [ImportingConstructor]
        public UnintentionalSpacesCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService)
            : base(settingsService)
        {
            _customIgnoresService = customIgnoresService;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The flag is read when each check is created, so a later change to it affects only
            // checks built after that change.
            return new UnintentionalSpacesCheck(Settings.Formal.Punctuations.AsInSource.Value, _customIgnoresService);
        }

        /// <summary>
        /// Lists the two kinds that UnintentionalSpacesCheck reports, one for leading runs and one
        /// for trailing runs.
        /// </summary>
        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[]
            {
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.LeadingSpaces.Id,
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.TrailingSpaces.Id,
            };
        }
    }
}
