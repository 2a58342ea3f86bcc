/*
 * Holds the measurement checks as separately stored boolean settings plus a list of measurement
 * units, and each setting is created on first read when missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class MeasurementSettings : BaseSettings
    {
        private AppSetting<bool> _degreeSigns;
        private AppSetting<bool> _unitsSpacing;
        private AppSetting<bool> _areSameUnits;
        private AppSetting<bool> _doNotReportNewTargetUnits;
        private AppSetting<List<MeasurementUnit>> _unitsList;

        /// <summary>
        /// The group is active when any of the three checks is on, and DoNotReportNewTargetUnits
        /// alone does not activate it.
        /// </summary>
        public override bool IsActivated => DegreeSigns.Value || UnitsSpacing.Value || AreSameUnits.Value;
        [DataMember]
        public AppSetting<bool> DegreeSigns { get => _degreeSigns ?? (_degreeSigns = new AppSetting<bool>()); set => _degreeSigns = value; }
        [DataMember]
        public AppSetting<bool> UnitsSpacing { get => _unitsSpacing ?? (_unitsSpacing = new AppSetting<bool>()); set => _unitsSpacing = value; }
        [DataMember]
        public AppSetting<bool> AreSameUnits { get => _areSameUnits ?? (_areSameUnits = new AppSetting<bool>()); set => _areSameUnits = value; }
        [DataMember]
        public AppSetting<bool> DoNotReportNewTargetUnits { get => _doNotReportNewTargetUnits ?? (_doNotReportNewTargetUnits = new AppSetting<bool>()); set => _doNotReportNewTargetUnits = value; }

        /// <summary>
        /// When absent, the unit list starts from SettingsHelper.GetDefaultUnits copied into a new
        /// list, so a container deserialized without this member still gets the default units.
        /// </summary>
        [DataMember]
        public AppSetting<List<MeasurementUnit>> UnitsList { get => _unitsList ?? (_unitsList = new AppSetting<List<MeasurementUnit>>(SettingsHelper.GetDefaultUnits().ToList())); set => _unitsList = value; }
    }
}
