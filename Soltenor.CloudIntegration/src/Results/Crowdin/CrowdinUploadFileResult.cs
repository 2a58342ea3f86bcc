/*
 * Data contracts for the reply to a Crowdin storage upload; the 64-bit id nested under "data" is
 * read as StorageFile.Id.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Crowdin
{
    [DataContract]
    public class CrowdinUploadFileToStorageResult
    {
        [DataMember(Name = "data")]
        public CrowdinStorageFile StorageFile { get; set; }
    }

    [DataContract]
    public class CrowdinStorageFile
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }
    }
}
