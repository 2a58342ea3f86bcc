/*
 * Creates the check for uppercase letters that follow lowercase ones whenever its setting is
 * enabled. The factory is exported for composition and receives the settings and the
 * custom-ignores service through its importing constructor. For each request it passes the current
 * letter-case settings and that service into a new check. It declares one error kind as the only
 * kind the check produces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.LetterCase;

[Export(typeof(ICheckFactory))]
internal class UppercaseCharactersAfterLowercaseCheckFactory : CommonCheckFactory
{
    private readonly ICustomIgnoresService _customIgnoresService;
    public override bool IsActive => Settings.Formal.LetterCase.IsUpperCaseAfterLowerCase.Value;

    [ImportingConstructor]
    public UppercaseCharactersAfterLowercaseCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService) : base(settingsService)
    {
        _customIgnoresService = customIgnoresService;
    }

    /// <summary>
    /// The criteria are not used; every check gets the same letter-case settings object and the
    /// shared ignore service.
    /// </summary>
    public override ICheck CreateCheck(CheckCriteria criteria)
    {
        return new UppercaseCharactersAfterLowercaseCheck(Settings.Formal.LetterCase, _customIgnoresService);
    }

    public override IReadOnlyList<Guid> GetProducedErrorKindIds() =>
        new[] { ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase.Id };
}
