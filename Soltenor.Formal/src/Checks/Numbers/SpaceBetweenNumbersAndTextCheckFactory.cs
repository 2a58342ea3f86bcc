/*
 * Exported through MEF as a check factory, it is active while the number-with-text setting is on.
 * It creates each SpaceBetweenNumbersAndTextCheck from the current number settings and the
 * injected custom-ignores service. It declares the space-between-numbers-and-text error kind as
 * the only kind it produces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.Numbers;

[Export(typeof(ICheckFactory))]
internal class SpaceBetweenNumbersAndTextCheckFactory : CommonCheckFactory
{
    private readonly ICustomIgnoresService _ignores;

    public override bool IsActive => Settings.Formal.Numbers.NumberWithText.Value;

    [ImportingConstructor]
    public SpaceBetweenNumbersAndTextCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores)
        : base(settingsService)
    {
        _ignores = ignores;
    }

    public override ICheck CreateCheck(CheckCriteria criteria) => new SpaceBetweenNumbersAndTextCheck(Settings.Formal.Numbers, _ignores);

    /// <summary>
    /// Returns a new one-element array on every call.
    /// </summary>
    public override IReadOnlyList<Guid> GetProducedErrorKindIds() => new[] { ErrorKind.Formal.Numbers.SpaceBetweenNumbersAndText.Id };
}
