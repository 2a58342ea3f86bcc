/*
 * Registers, through MEF, a factory for the sign-spacing check that is active while the
 * sign-spacing setting is on. Each check gets the target language's culture settings and the
 * custom ignore service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    [Export(typeof(ICheckFactory))]
    class SignSpacesCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _customIgnoresService;

        public override bool IsActive => Settings.Formal.Punctuations.SignSpacing.Value;

        [ImportingConstructor]
        public SignSpacesCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService) : base(settingsService)
        {
            _customIgnoresService = customIgnoresService;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // Culture settings are resolved for the target language of the given criteria.
            return new SignSpacesCheck(Settings.GetCultureSettings(criteria.Languages.Target), _customIgnoresService);
        }

        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            // Lists the six error kinds that the sign-spacing check can produce: missing,
            // incorrect and required-hard spaces, each before and after a sign.
            return new[] 
            { 
                ErrorKind.Formal.Punctuations.MissingSpaceBeforeSign.Id,
                ErrorKind.Formal.Punctuations.MissingSpaceAfterSign.Id,
                ErrorKind.Formal.Punctuations.IncorrectSpaceBeforeSign.Id,
                ErrorKind.Formal.Punctuations.IncorrectSpaceAfterSign.Id,
                ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforeSign.Id,
                ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterSign.Id,
            };
        }
    }
}
