/*
 * Holds the measurement settings for one culture: two on/off switches about spacing around degree
 * signs and units, and a list of localized measurement units. Each setting is created on its first
 * read. The unit list starts as a projection of the default units that SettingsHelper provides.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class MeasurementCultureSpecificSettings
    {
        private AppSetting<bool> _degreeSignsSpaceBeforeTemp;
        private AppSetting<bool> _measurementUnitsSpacingSpace;
        private AppSetting<List<CultureSpecificMeasurementUnit>> _localizedMeasurementUnits;

        [DataMember]
        public AppSetting<bool> DegreeSignsSpaceBeforeTemp
        {
            get => _degreeSignsSpaceBeforeTemp ?? (_degreeSignsSpaceBeforeTemp = new AppSetting<bool>());
            set => _degreeSignsSpaceBeforeTemp = value;
        }

        [DataMember]
        public AppSetting<bool> MeasurementUnitsSpacingSpace
        {
            get => _measurementUnitsSpacingSpace ?? (_measurementUnitsSpacingSpace = new AppSetting<bool>());
            set => _measurementUnitsSpacingSpace = value;
        }

        [DataMember]
        public AppSetting<List<CultureSpecificMeasurementUnit>> LocalizedMeasurementUnits
        {
            // The two flags are built without an argument, but this list is seeded with the
            // default units. That seeding happens only when the field is null at read time.
            get => _localizedMeasurementUnits ?? (_localizedMeasurementUnits = new AppSetting<List<CultureSpecificMeasurementUnit>>(GetDefaultLocalizedMeasurements()));
            set => _localizedMeasurementUnits = value;
        }

        private static List<CultureSpecificMeasurementUnit> GetDefaultLocalizedMeasurements()
        {
            // Maps each default unit to a new CultureSpecificMeasurementUnit, copying its Id and
            // taking its DefaultValue as Value. ToList creates a new list on every call, so adding
            // or removing units in one settings instance leaves other instances unchanged.
            return SettingsHelper.GetDefaultUnits().Select(x => new CultureSpecificMeasurementUnit
            {
                Id = x.Id,
                Value = x.DefaultValue
            }).ToList();
        }
    }
}
