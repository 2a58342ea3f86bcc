using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts.Results
{
    // version news together with the version available for download
    [DataContract]
    public class VersionUpdatesResult : VersionNewsResult
    {
        /// <summary>
        /// Version offered for download; IsEmpty does not look at it.
        /// </summary>
        [DataMember] public string Version { get; set; }
    }
}
