/*
 * Holds the fields that identify one error's stored state: kind id, file, unit index, highlight
 * start offsets and an optional word. File carries no DataMember attribute, so data-contract
 * serialization leaves it out.
 */
using System;
using System.Runtime.Serialization;

namespace Soltenor.Core.Checking.Errors
{
    [DataContract]
    public class ErrorState
    {
        [DataMember]
        public Guid Kind { get; set; }
        public string File { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public int[] Ranges { get; set; }
        [DataMember]
        public string Word { get; set; }

        public ErrorState(Guid kind, string file, int index)
        {
            Kind = kind;
            File = file;
            Index = index;
        }
    }
}
