/*
 * Exported through MEF as a check factory, it is active only while the mixed Latin/Cyrillic
 * setting is on and creates a new parameterless MixedLatinCyrillicCheck for each request. It
 * ignores the criteria argument.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Miscellaneous;

[Export(typeof(ICheckFactory))]
internal class MixedLatinCyrillicCheckFactory : CommonCheckFactory
{
    /// <summary>
    /// Read on every access, so it reflects the setting's value at the time the caller asks.
    /// </summary>
    public override bool IsActive => Settings.Formal.Miscellaneous.MixedLatinCyrillic.Value;

    [ImportingConstructor]
    public MixedLatinCyrillicCheckFactory(IAppSettingsService settingsService)
        : base(settingsService)
    {
    }

    public override ICheck CreateCheck(CheckCriteria criteria) => new MixedLatinCyrillicCheck();
}
