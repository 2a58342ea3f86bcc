/*
 * One entry of a projects page. LoadProjectsAsync turns it into a CloudProject, with UID as the id
 * and the source and target language codes copied over.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceProjectItem
    {
        [DataMember(Name = "uid")]
        public string UID { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "sourceLang")]
        public string SourceLang { get; set; }

        [DataMember(Name = "targetLangs")]
        public string[] TargetLangs { get; set; }
    }
}
