/*
 * Builds the plain measurement-unit check for one source and target language pair. CreateCheck
 * localizes the shared unit list once per culture and passes both lists, the
 * DoNotReportNewTargetUnits flag and the ignores service to MeasurementUnitsOnlyCheck. Only the
 * measurement sections of the culture settings are used; no number formats or regexes are built.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.Measurement
{
    [Export(typeof(ICheckFactory))]
    internal class MeasurementUnitsOnlyCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        /// <summary>
        /// The AreSameUnits setting is read on every access.
        /// </summary>
        public override bool IsActive
        {
            get { return Settings.Formal.Measurements.AreSameUnits.Value; }
        }

        /// <summary>
        /// MEF supplies both services through this constructor.
        /// </summary>
        [ImportingConstructor]
        public MeasurementUnitsOnlyCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            var sourceLanguage = criteria.Languages.Source;
            var targetLanguage = criteria.Languages.Target;
            CultureSpecificSettings sourceSettings = Settings.GetCultureSettings(sourceLanguage);
            CultureSpecificSettings targetSettings = Settings.GetCultureSettings(targetLanguage);
            // Both lists are projected from the same UnitsList in order, so their entries line up
            // by index and Id.
            List<MeasurementUnit> pattern = _settingsService.Settings.Formal.Measurements.UnitsList.Value;
            var sourceUnits = pattern.Select(u => CreateModel(u, sourceSettings.Measurements)).ToList();
            var targetUnits = pattern.Select(u => CreateModel(u, targetSettings.Measurements)).ToList();
            // The flag is read as a bool when the check is built, so later changes reach only
            // checks created afterwards.
            return new MeasurementUnitsOnlyCheck(sourceUnits, targetUnits, Settings.Formal.Measurements.DoNotReportNewTargetUnits.Value, _ignores);
        }

        public override IReadOnlyList<System.Guid> GetProducedErrorKindIds()
        {
            return new[] { ErrorKind.Formal.Measurement.InconsistentMeasurementUnits.Id };
        }

        private static MeasurementViewModel CreateModel(MeasurementUnit unit, MeasurementCultureSpecificSettings cultureSettings)
        {
            // Null here means no localized entry, giving DefaultValue; duplicate Ids make
            // SingleOrDefault throw.
            var localSetting = cultureSettings.LocalizedMeasurementUnits.Value.SingleOrDefault(x => x.Id == unit.Id);

            return new MeasurementViewModel
            {
                Id = unit.Id,
                Description = unit.Description,
                DefaultValue = unit.DefaultValue,
                Value = localSetting != null ? localSetting.Value : unit.DefaultValue
            };
        }
    }
}
