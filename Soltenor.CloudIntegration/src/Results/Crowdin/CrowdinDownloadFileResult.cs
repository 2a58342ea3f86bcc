/*
 * Data contracts for a Crowdin download reply whose "data" object holds a single "url" string,
 * read as DownloadedFile.Url.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Crowdin
{
    [DataContract]
    public class CrowdinDownloadFileResult
    {
        [DataMember(Name = "data")]
        public CrowdinDownloadedFile DownloadedFile { get; set; }
    }

    [DataContract]
    public class CrowdinDownloadedFile
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
    }
}
