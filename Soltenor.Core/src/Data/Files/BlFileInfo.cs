/*
 * Serializable data-contract records describing a loaded file: its path, two integer values named
 * Source and Target, a protection flag, pending segment edits keyed by a position string, and
 * error states keyed by a 64-bit id. Only members marked DataMember take part in serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Data.Files
{

    [DataContract]
    public class PendingChangesInfo
    {
        [DataMember]
        public string Position { get; set; }

        [DataMember]
        public List<SegmentElement> Elements { get; set; }
    }

    [DataContract]
    public class BlFileInfo
    {

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public int Source { get; set; }

        [DataMember]
        public int Target { get; set; }

        [DataMember]
        public bool IsProtected { get; set; }

        [DataMember]
        public List<PendingChangesInfo> PendingChanges { get; set; }

        [DataMember]
        public Dictionary<ulong, ErrorStateInfo> States { get; set; }

    }
}
