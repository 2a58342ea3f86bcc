/*
 * Groups the protection options, four boolean flags plus a nested FileFilterSettings object, all
 * serialized as data-contract members and each created by its getter when its field is null.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections
{
    [DataContract]
    public class ProtectionSettings : BaseSettings
    {
        private AppSetting<bool> _disallowManualEdit;
        [DataMember]
        public AppSetting<bool> DisallowManualEdit
        {
            // The fields start null; a data-contract load that lacks this member also leaves it
            // null, and this getter fills it on first read.
            get => _disallowManualEdit ??= new AppSetting<bool>();
            set => _disallowManualEdit = value;
        }
        
        private AppSetting<bool> _disallowAutoFix;
        [DataMember]
        public AppSetting<bool> DisallowAutoFix
        {
            get => _disallowAutoFix ??= new AppSetting<bool>();
            set => _disallowAutoFix = value;
        }
        
        private AppSetting<bool> _doNotCheckProtectedSegments;
        [DataMember]
        public AppSetting<bool> DoNotCheckProtectedSegments
        {
            get => _doNotCheckProtectedSegments ??= new AppSetting<bool>();
            set => _doNotCheckProtectedSegments = value;
        }

        private AppSetting<bool> _reportConsistencyErrorsAnyway;
        [DataMember]
        public AppSetting<bool> ReportConsistencyErrorsAnyway
        {
            get => _reportConsistencyErrorsAnyway ??= new AppSetting<bool>();
            set => _reportConsistencyErrorsAnyway = value;
        }

        private FileFilterSettings _fileFilterSettings;
        [DataMember]
        public FileFilterSettings FileFilterSettings
        {
            // The nested settings object is created the same way as the flags, so callers can
            // reach FileFilterSettings members without a null check; assigning replaces the whole
            // nested object.
            get => _fileFilterSettings ??= new FileFilterSettings();
            set => _fileFilterSettings = value;
        }
    }
}
