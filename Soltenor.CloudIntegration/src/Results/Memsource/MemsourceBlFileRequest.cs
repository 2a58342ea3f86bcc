/*
 * Request body that names Memsource jobs by uid, serialized as an object with a "jobs" array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Memsource
{
    [DataContract]
    public class MemsourceBlFileRequest
    {
        /// <summary>
        /// Wraps the given uid in a one-element list, giving {"jobs":[{"uid":...}]}. More jobs can
        /// be added through Jobs.
        /// </summary>
        public MemsourceBlFileRequest(string uid)
        {
            Jobs = new List<MemsourceJobUID>() { new MemsourceJobUID() { UID = uid } };
        }

        [DataMember(Name = "jobs")]
        public List<MemsourceJobUID> Jobs { get; set; }
    }

    [DataContract]
    public class MemsourceJobUID
    {
        [DataMember(Name = "uid")]
        public string UID { get; set; }
    }
}
