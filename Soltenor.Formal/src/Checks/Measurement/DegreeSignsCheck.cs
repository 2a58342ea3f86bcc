/*
 * Runs a fixed set of degree-sign checkers against each unit and merges their errors. The checkers
 * are built once from the target culture's number-sign and space-before-temperature settings.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Measurement;

internal class DegreeSignsCheck : BaseCheck
{
    private readonly IDegreeSignChecker[] _checkers;

    public DegreeSignsCheck(CultureSpecificSettings settings)
    {
        var numberSigns = settings.Numbers.NumberSign.Value;
        var spaceBefore = settings.Measurements.DegreeSignsSpaceBeforeTemp.Value;
        // The order of this array sets the order of the returned errors: angular-sign errors come
        // first and Latin-Celsius errors come last.
        _checkers = new IDegreeSignChecker[]
        {
            new AngularDegreeChecker(),
            new IncorrectUsingDegreeSignChecker(numberSigns),
            new InvalidSpaceBeforeThermalDegreeSignChecker(),
            new ThermalDegreeChecker(spaceBefore),
            new NotLatinCelsiusThermalDegreeSignChecker()
        };
    }

    protected override IEnumerable<CheckError>RecheckTu(ITranslationUnit unit)
    {
        // The results are materialized into a list, so every checker runs once each time the check
        // is called.
        return _checkers.SelectMany(x => x.Check(unit)).ToList();
    }
}
