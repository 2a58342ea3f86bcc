/*
 * Creates the degree-sign check when the degree-signs setting is enabled. The check is built from
 * the culture settings of the target language given in the criteria.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Measurement;

[Export(typeof(ICheckFactory))]
internal class DegreeSignsCheckFactory : CommonCheckFactory
{
    public override bool IsActive => Settings.Formal.Measurements.DegreeSigns.Value;

    [ImportingConstructor]
    public DegreeSignsCheckFactory(IAppSettingsService settingsService) : base(settingsService)
    {
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
        return new DegreeSignsCheck(Settings.GetCultureSettings(criteria.Languages.Target));
    }
}
