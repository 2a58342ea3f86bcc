/*
 * Job part record from a job listing: uid, file name, status and target language exactly as
 * received, with nested references to its project and its workflow step.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceJobPart
    {
        [DataMember(Name = "uid")]
        public string UID { get; set; }

        [DataMember(Name = "filename")]
        public string FileName { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "targetLang")]
        public string TargetLang { get; set; }

        [DataMember(Name = "project")]
        public MemsourceJobProject Project { get; set; }

        [DataMember(Name = "workflowStep")]
        public MemsourceWorkflowStepReference WorkflowStep { get; set; }
    }
}
