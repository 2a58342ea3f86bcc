using System.Collections.Generic;
using System.Runtime.Serialization;

// ReSharper disable InconsistentNaming

namespace Soltenor.Server.Contracts.Contracts.Results
{
    public enum ValidationLicenseStatus
    {
        // valid state
        Valid,

        // expired state (or license is not yet started if StartDate is greater than Now)
        ExpirationDate,

        // key is not found, key is invalid
        LicenseNotFound,

        VersionNotAvailable,

        // license activation restrictions error message
        ActivationExceeded,

        // license was revoked and replaced with another generated key
        LicenseRevoked,

        BusySlots,

        NetworkError,

        TooManyTrials
    }

    // info from activated key
    [DataContract]
    public class ValidateKeyResult
    {
        [DataMember] public ValidationLicenseStatus Status { get; set; }

        // new WinLicense key which should be stored in all places (NOT filled if validation is unsuccessful)
        [DataMember]
        public string WinlicenseKey { get; set; }

        // MinimalVersionLimit - the latest allowed Soltenor version 
        // the version which will be used for select only available features for current user/license
        [DataMember]
        public string LimitVersion { get; set; }

        public bool RenewKey => !string.IsNullOrEmpty(WinlicenseKey);

        // message in server INFO, ERROR or WARNING response
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public long? LicenseStamp { get; set; }

        [DataMember]
        public List<UserMessageInfo> UserMessages { get; set; }
    }
}
