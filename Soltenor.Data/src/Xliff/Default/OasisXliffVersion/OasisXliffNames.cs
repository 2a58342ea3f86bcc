/*
 * Holds the qualified XML names for XLIFF elements and the unqualified names for attributes, built
 * once from a given namespace. Each element name joins the constructor's namespace with a local
 * name, while Id, Hex and DataRef carry no namespace. The two language attribute names are static
 * strings, shared by every instance whatever the namespace.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Soltenor.Data.Formats.Xliff.Default.OasisXliffVersion
{
    internal class OasisXliffNames
    {
        public static string TargetLanguage = "trgLang";
        public static string SourceLanguage = "srcLang";
        public readonly XName OriginalData;
        public readonly XName Data;
        public readonly XName File;
        public readonly XName Unit;
        public readonly XName Segment;
        public readonly XName Source;
        public readonly XName Target;
        public readonly XName Cp;
        public readonly XName Ph;
        public readonly XName Pc;
        public readonly XName Sc;
        public readonly XName Ec;
        public readonly XName Mrk;
        public readonly XName Sm;
        public readonly XName Em;
        /// <summary>
        /// Excludes Pc and Mrk, so a lookup in this list is false for those two element names.
        /// </summary>
        public readonly List<XName> StandaloneTags;
        public readonly XName Id;
        public readonly XName Hex;
        public readonly XName DataRef;

        internal OasisXliffNames(XNamespace xliffNamespace)
        {
            this.OriginalData = xliffNamespace + "originalData";
            this.Data = xliffNamespace + "data";
            this.File = xliffNamespace + "file";
            this.Unit = xliffNamespace + "unit";
            this.Segment = xliffNamespace + "segment";
            this.Source = xliffNamespace + "source";
            this.Target = xliffNamespace + "target";
            this.Cp = xliffNamespace + "cp";
            this.Ph = xliffNamespace + "ph";
            this.Pc = xliffNamespace + "pc";
            this.Sc = xliffNamespace + "sc";
            this.Ec = xliffNamespace + "ec";
            this.Mrk = xliffNamespace + "mrk";
            this.Sm = xliffNamespace + "sm";
            this.Em = xliffNamespace + "em";
            // Built only after its member fields are assigned; moving it earlier would fill it
            // with nulls.
            this.StandaloneTags = new List<XName>
            {
                this.Cp,
                this.Ph,
                this.Sc,
                this.Ec,
                this.Sm,
                this.Em
            };
            // Cast without the namespace, so these names match only attributes that carry no
            // namespace prefix.
            this.Id = (XName)"id";
            this.Hex = (XName)"hex";
            this.DataRef = (XName)"dataRef";
        }
    }
}
