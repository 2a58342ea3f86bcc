/*
 * Builds the inconsistent math signs check when the numbers setting for it is on. The check gets
 * three inputs: the strict sign-match flag, the custom ignores service, and one list of
 * measurement unit strings resolved for both the source and the target culture. The factory is
 * exported for composition, takes the settings and ignores services through its importing
 * constructor, and reports the three error kinds the check can raise.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.Numbers
{
  [Export(typeof(ICheckFactory))]
  internal class InconsistentMathSignsCheckFactory : CommonCheckFactory
  {
    private readonly ICustomIgnoresService _ignores;

    public override bool IsActive
    {
      get { return Settings.Formal.Numbers.InconsistentMathSign.Value; }
    }

    [ImportingConstructor]
    public InconsistentMathSignsCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(
      settingsService)
    {
      _ignores = ignores;
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
      // A null unit list becomes an empty one, so the two resolver calls below always get a list.
      List<MeasurementUnit> unitsList = Settings.Formal.Measurements.UnitsList.Value ??
                                        new List<MeasurementUnit>();

      List<MeasurementViewModel> sourceMeasurements =
        MeasurementUnitResolver.ResolveAll(unitsList,
          Settings.GetCultureSettings(criteria.Languages.Source).Measurements);
      // The same configured units are resolved a second time against the target culture's
      // measurement settings, because the two languages can format units differently.
      List<MeasurementViewModel> targetMeasurements =
        MeasurementUnitResolver.ResolveAll(unitsList,
          Settings.GetCultureSettings(criteria.Languages.Target).Measurements);

      // Each resolved unit can give several strings, and SelectMany flattens them. Source and
      // target values are joined without removing duplicates, and the sequence is handed to the
      // check still unevaluated.
      IEnumerable<string> measurementsList =
        sourceMeasurements.Concat(targetMeasurements).SelectMany(u => u.Value);

      return new InconsistentMathSignsCheck(Settings.Formal.Numbers.StrictMathSignMatches.Value, _ignores,
        measurementsList);
    }

    /// <summary>
    /// The check can produce these three error kinds: a different amount of the same sign, a wrong
    /// sign order, and a different number of signs.
    /// </summary>
    public override IReadOnlyList<System.Guid> GetProducedErrorKindIds()
    {
      return new[]
      {
        ErrorKind.Formal.Numbers.DifferentAmountOfSameSigns.Id,
        ErrorKind.Formal.Numbers.WrongSignsOrder.Id,
        ErrorKind.Formal.Numbers.DifferentNumberSignsAmount.Id
      };
    }
  }
}
