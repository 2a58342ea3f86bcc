/*
 * Exports through MEF a factory for the unit-spacing check, active while the units-spacing setting
 * is on; each check it creates gets the target language's culture settings and the configured unit
 * list.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.Measurement
{
    [Export(typeof(ICheckFactory))]
    internal class MeasurementUnitSpacingCheckFactory : CommonCheckFactory
    {
        [ImportingConstructor]
        public MeasurementUnitSpacingCheckFactory(IAppSettingsService settingsService)
            : base(settingsService)
        {
        }

        public override bool IsActive => Settings.Formal.Measurements.UnitsSpacing.Value;

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // Only the target language is used here; the source language of the criteria is
            // ignored.
            return new MeasurementUnitSpacingCheck(Settings.GetCultureSettings(criteria.Languages.Target), Settings.Formal.Measurements.UnitsList.Value);
        }
    }
}
