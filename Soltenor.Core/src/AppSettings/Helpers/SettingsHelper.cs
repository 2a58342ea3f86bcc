/*
 * Supplies the built-in catalogue of measurement units used as default settings. GetDefaultUnits
 * lists each unit once through the private Unit helper, which turns a textual Guid, a description
 * and one or more spellings into a MeasurementUnit. The spellings keep the order in which they are
 * passed, so the first one given is the first in DefaultValue.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.Helpers
{
    public static class SettingsHelper
    {
        /// <summary>
        /// The default unit catalogue: each unit keeps a fixed Id, so culture-specific spellings
        /// stored against it find it again. A new list is built per call.
        /// </summary>
        public static IEnumerable<MeasurementUnit> GetDefaultUnits()
        {
            // Each call builds fresh MeasurementUnit objects, so a caller may edit the result
            // without affecting another caller's copy. Several units carry more than one spelling;
            // for example, Square metre gets DefaultValue ["m²", "m2", "sq m"] and Inch gets
            // ["in", "\""]. Changing an Id literal here means spellings stored against the old Id
            // no longer find this unit.
            return new List<MeasurementUnit>
            {
                Unit("1a5e0e5c-d9a5-59f5-a141-f5519cb697ca", "Millimetre", "mm"),
                Unit("357387ab-e1b0-5960-ae85-137e7d59c068", "Centimetre", "cm"),
                Unit("bf29c494-a85f-5d82-90fd-2013b0cbe997", "Metre", "m"),
                Unit("ee949e4b-2f72-5e79-a14f-2b82adb81a32", "Kilometre", "km"),
                Unit("ad1b6118-c6c8-59b8-8ede-79336a405868", "Inch", "in", "\""),
                Unit("55c4aec5-1d55-5cbb-9646-ea4ba9733a57", "Foot", "ft", "'"),
                Unit("28b6673c-1108-59e5-a378-b135b76d0d0a", "Yard", "yd"),
                Unit("83d40c1e-66c4-5454-91be-a0c235f156ed", "Mile", "mi"),
                Unit("54e9768d-04e7-550c-8f95-a193b0465d39", "Milligram", "mg"),
                Unit("7e3038c6-5e3c-599a-8495-7038f452d61a", "Gram", "g"),
                Unit("96c9bb31-4325-571e-b7a3-d9c20e7994e0", "Kilogram", "kg"),
                Unit("8c5efdc6-53e5-517a-af56-abb9cf2efada", "Tonne", "t"),
                Unit("00a91686-1b66-5ecc-bb58-e608007e9d17", "Pound", "lb", "lbs"),
                Unit("40cd56b2-504b-5f52-a6d9-b9d2dd9147c3", "Ounce", "oz"),
                Unit("09863a5e-19b0-5c99-9081-31ec6e47cda0", "Millilitre", "ml", "mL"),
                Unit("8518692a-cb36-589a-9763-a5fa076a5831", "Litre", "l", "L"),
                Unit("a6e69d32-2cbb-5ba9-be24-97c78fd21482", "Gallon", "gal"),
                Unit("a551eb4c-2cc8-5403-80b9-7cf99932298c", "Square metre", "m²", "m2", "sq m"),
                Unit("96bd48e6-39a6-5afd-9938-87dae042df08", "Cubic metre", "m³", "m3"),
                Unit("5e966b60-2973-5a6c-b448-0f24d4836e32", "Degree Celsius", "°C", "℃"),
                Unit("80421be1-b466-5d68-83a9-d365e2b87976", "Degree Fahrenheit", "°F", "℉"),
                Unit("79d10ca7-4455-5968-8abc-8ff773e4340d", "Second", "s", "sec"),
                Unit("2803ebf0-6cc4-5770-bfe2-2231752f3c27", "Minute", "min"),
                Unit("4772b3f1-ff3e-549c-b087-5813dd9f52dc", "Hour", "h", "hr"),
                Unit("3e7440b7-d9c5-54c0-9ac9-bdd49635b5ac", "Kilometres per hour", "km/h"),
                Unit("d63f8783-d3d3-595a-a602-ab266bd1385d", "Miles per hour", "mph"),
                Unit("9b683719-6f99-52d3-a58b-307a54d82b00", "Watt", "W"),
                Unit("89acda51-0dd4-53cb-abe4-e94bd4a360b8", "Kilowatt", "kW"),
                Unit("af3eb1ad-e7d8-5138-8f91-46b752b28b33", "Volt", "V"),
                Unit("9f96a65a-6382-5503-b7c0-224cbafd582f", "Ampere", "A"),
                Unit("e6019805-e1fd-5dce-a8b9-ad10e3be4899", "Hertz", "Hz"),
                Unit("259d7093-e6b7-5d12-9f1f-ed82514cd0b8", "Kilohertz", "kHz"),
                Unit("2b87a8e6-3511-53ef-9cf9-6bd988c31255", "Megahertz", "MHz"),
                Unit("401635c7-019f-53a8-804e-fbe1af260985", "Gigahertz", "GHz"),
                Unit("9ffc1a42-75b4-5925-9ef2-b7770ea66e8c", "Kilobyte", "KB", "kB"),
                Unit("06e9fcbb-197d-5a17-8509-15795bce5ab0", "Megabyte", "MB"),
                Unit("cd0550c6-c7db-5344-a5af-9e60b465e8be", "Gigabyte", "GB"),
                Unit("b010a7e7-5fc9-5195-8a35-8fa613c614b6", "Terabyte", "TB"),
            };
        }

        /// <summary>
        /// new Guid(string) throws FormatException on a malformed id, so a bad literal in the table
        /// makes every call to GetDefaultUnits fail. The params array is copied into a new List, so
        /// DefaultValue never shares it.
        /// </summary>
        private static MeasurementUnit Unit(string id, string description, params string[] values)
        {
            return new MeasurementUnit { Id = new Guid(id), Description = description, DefaultValue = new List<string>(values) };
        }
    }
}
