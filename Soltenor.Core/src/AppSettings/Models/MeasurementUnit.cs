/*
 * Serializable measurement unit with an Id, a description, a string-list default value and a
 * single-string old default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class MeasurementUnit
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DefaultValueOld { get; set; }

        [DataMember]
        public List<string> DefaultValue { get; set; }

        /// <summary>
        /// Each construction gets a new random Id, an empty description and an empty default list,
        /// while DefaultValueOld stays null.
        /// </summary>
        public MeasurementUnit()
        {
            Id = Guid.NewGuid();
            Description = string.Empty;
            DefaultValue = new List<string>();
        }
    }
}
