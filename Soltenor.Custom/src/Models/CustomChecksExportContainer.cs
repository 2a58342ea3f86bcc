/*
 * Data-contract wrapper that serializes the custom settings together with the export time and a
 * format version that defaults to "1.0".
 */
using System;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Segments;

namespace Soltenor.Custom.Models
{
	[DataContract]
    public class CustomChecksExportContainer
    {
        [DataMember]
        public DateTime ExportDate { get; set; }

        [DataMember]
        public string Version { get; set; } = "1.0";

		[DataMember]
		public CustomSettings Settings { get; set; }
	}
}
