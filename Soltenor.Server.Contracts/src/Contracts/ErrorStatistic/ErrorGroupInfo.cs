/*
 * Error counts for one group, named by ErrorGroupName, with Edited, Ignored and All totals; it is
 * sent as an item of ErrorStatisticInfo.Groups.
 */
using System;
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts.ErrorStatistic
{
    [DataContract]
    public class ErrorGroupInfo
    {
        [DataMember]
        public string ErrorGroupName { get; set; }
        
        [DataMember]
        public Int32 Edited { get; set; }
        
        [DataMember]
        public Int32 Ignored { get; set; }
        
        [DataMember]
        public Int32 All { get; set; }
    }
}
