/*
 * Exported through MEF as an ICheckFactory; the importing constructor receives the settings
 * service and the custom ignores service. It builds one PunctuationSpacesCheck per check criteria,
 * using the culture settings of the target language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    [Export(typeof(ICheckFactory))]
    internal class PunctuationSpacesCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _customIgnoresService;

        /// <summary>
        /// The global SpacingAround flag turns the whole punctuation spacing check on or off.
        /// </summary>
        public override bool IsActive => Settings.Formal.Punctuations.SpacingAround.Value;

        [ImportingConstructor]
        public PunctuationSpacesCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService)
            : base(settingsService)
        {
            _customIgnoresService = customIgnoresService;
        }

        /// <summary>
        /// Only the target language is used; the source language plays no part in the culture
        /// settings.
        /// </summary>
        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new PunctuationSpacesCheck(Settings.GetCultureSettings(criteria.Languages.Target), _customIgnoresService);
        }

        /// <summary>
        /// Lists the six punctuation error kinds, one for each checker that PunctuationSpacesCheck
        /// can create.
        /// </summary>
        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[]
            {
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.MissingSpaceBeforePunctuation.Id,
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.MissingSpaceAfterPunctuation.Id,
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.IncorrectSpaceBeforePunctuation.Id,
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.IncorrectSpaceAfterPunctuation.Id,
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforePunctuation.Id,
                Core.Checking.Errors.ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterPunctuation.Id,
            };
        }
    }
}
