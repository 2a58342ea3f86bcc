using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;


namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class SignsCultureSpecificSettings
    {
        private AppSetting<string> _spacingBefore;
        private AppSetting<string> _spacingAfter;
        private AppSetting<string> _spacingNoBefore;
        private AppSetting<string> _spacingNoAfter;
        private AppSetting<string> _hardSpacingBefore;
        private AppSetting<string> _hardSpacingAfter;

        [DataMember]
        public AppSetting<string> SpacingBefore
        {
            // % ‰ © § appear in the defaults of both SpacingBefore and SpacingAfter, so these
            // signs are listed for spacing on either side.
            get => _spacingBefore ?? (_spacingBefore = new AppSetting<string>("%‰©§"));
            set => _spacingBefore = value;
        }

        [DataMember]
        public AppSetting<string> SpacingAfter
        {
            get => _spacingAfter ?? (_spacingAfter = new AppSetting<string>("™®%‰©§"));
            set => _spacingAfter = value;
        }

        [DataMember]
        public AppSetting<string> SpacingNoBefore
        {
            // ™ and ® are listed here and also in the SpacingAfter default, which pairs them for a
            // space after and none before.
            get => _spacingNoBefore ?? (_spacingNoBefore = new AppSetting<string>("™®"));
            set => _spacingNoBefore = value;
        }

        [DataMember]
        public AppSetting<string> SpacingNoAfter 
        {
            get => _spacingNoAfter ?? (_spacingNoAfter = new AppSetting<string>(string.Empty));
            set => _spacingNoAfter = value;
        }

        [DataMember]
        public AppSetting<string> HardSpacingBefore 
        {
            get => _hardSpacingBefore ?? (_hardSpacingBefore = new AppSetting<string>(string.Empty));
            set => _hardSpacingBefore = value;
        }

        [DataMember]
        public AppSetting<string> HardSpacingAfter 
        {
            get => _hardSpacingAfter ?? (_hardSpacingAfter = new AppSetting<string>(string.Empty));
            set => _hardSpacingAfter = value;
        }
    }
}
