/*
 * Serializable inconsistency settings with separate source and target switches and their
 * sub-settings. IsActivated is true when either switch is on. Every member is created lazily on
 * first read, so a missing member in stored data still yields a usable object.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies
{
    [DataContract]
    public class InconsistencySettings : BaseSettings
    {
        private AppSetting<bool> _targetInconsistency;
        private AppSetting<bool> _sourceInconsistency;
        private SourceInconsistencySubSettings _sourceSettings;
        private TargetInconsistencySubSettings _targetSettings;

        /// <summary>
        /// Reads through the getters, so checking activation creates both switch settings if they
        /// are absent. For example, target off and source on gives true.
        /// </summary>
        public override bool IsActivated => TargetInconsistency.Value || SourceInconsistency.Value;

        [DataMember]
        public AppSetting<bool> TargetInconsistency
        {
            get { return _targetInconsistency ?? (_targetInconsistency = new AppSetting<bool>()); }
            set { _targetInconsistency = value; }
        }

        [DataMember]
        public AppSetting<bool> SourceInconsistency
        {
            get { return _sourceInconsistency ?? (_sourceInconsistency = new AppSetting<bool>()); }
            set { _sourceInconsistency = value; }
        }

        [DataMember]
        public SourceInconsistencySubSettings SourceSettings
        {
            // Source and target use distinct subclasses, so each side keeps its own option values.
            get { return _sourceSettings ?? (_sourceSettings = new SourceInconsistencySubSettings()); }
            set { _sourceSettings = value; }
        }

        [DataMember]
        public TargetInconsistencySubSettings TargetSettings
        {
            get { return _targetSettings ?? (_targetSettings = new TargetInconsistencySubSettings()); }
            set { _targetSettings = value; }
        }
    }
}
