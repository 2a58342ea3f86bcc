/*
 * Binds a workflow step's numeric id, its name and workflowLevel as an integer.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceWorkflowStepReference
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "workflowLevel")]
        public int WorkflowLevel { get; set; }
    }
}
