/*
 * Serializable unit entry with an Id, its forms as the string list Value, and a single-string
 * ValueOld.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class CultureSpecificMeasurementUnit
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public List<string> Value { get; set; }

        [DataMember]
        public string ValueOld { get; set; }
    }
}
