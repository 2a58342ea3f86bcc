/*
 * Holds the XML names used to read and write XLIFF. Static fields cover several tool-specific
 * extension namespaces. Instance fields give the core XLIFF element and attribute names for one
 * chosen XLIFF namespace. Element names are qualified with that namespace, while attribute names
 * carry none. Default serves XLIFF 1.2, and the internal constructor can build a set for 1.1 or
 * any other namespace. The nested Xtm class adds names for alternative translations.
 */
using System.Xml.Linq;

namespace Soltenor.Data.Formats.Xliff.Default
{
    internal class XliffNames
    {
        /// <summary>
        /// The two XLIFF namespace URIs; either one can be passed to the constructor to get a
        /// matching set of element names.
        /// </summary>
        public static readonly XNamespace XliffNs11 = "urn:oasis:names:tc:xliff:document:1.1";
        public static readonly XNamespace XliffNs12 = "urn:oasis:names:tc:xliff:document:1.2";
        public static readonly XNamespace LogoNs = "urn:logoport:xliffeditor:xliff-extras:1.0";
        /// <summary>
        /// Any string converts implicitly to an XNamespace, so this plain token works as a
        /// namespace just as a URI does.
        /// </summary>
        public static readonly XNamespace MqNs = "MQXliff";
        public static readonly XName MqPercent = MqNs + "percent";
        public static readonly XName MqStatus = MqNs + "status";
        public static readonly XName MqLocked = MqNs + "locked";
        public static readonly XName MqSegmentProofRead = MqNs + "segmentproofread";
        public static readonly XNamespace SdlNs = "http://sdl.com/FileTypes/SdlXliff/1.0";
        public static readonly XName SdlVersion = SdlNs + "version";
        public static readonly XName SdlSegDefs = SdlNs + "seg-defs";
        public static readonly XName SdlTagDefs = SdlNs + "tag-defs";
        public static readonly XName SdlSeg = SdlNs + "seg";
        public static readonly XName SdlTag = SdlNs + "tag";
        /// <summary>
        /// Unlike the entries around them, these names have no namespace, so they match only
        /// unprefixed attributes.
        /// </summary>
        public static readonly XName SdlPercent = "percent";
        public static readonly XName SdlConf = "conf";
        public static readonly XName SdlLocked = "locked";
        public static readonly XName SdlTextMatch = "text-match";
        public static readonly XName SdlSt = SdlNs + "st";
        public static readonly XName SdlOriginSystem = "origin-system";
        public static readonly XName SdlPrevOrigin = SdlNs + "prev-origin";
        public static readonly XName SdlPh = SdlNs + "ph";
        public static readonly XName SdlBpt = SdlNs + "bpt";
        public static readonly XName SdlEpt = SdlNs + "ept";
        public static readonly XNamespace IbmNs = "http://www.ibm.com";
        public static readonly XNamespace MemSourceNs = "http://www.memsource.com/mxlf/2.0";
        public static readonly XName MemSourceVersion = MemSourceNs + "version";
        public static readonly XName MemSourcePercent = MemSourceNs + "score";
        public static readonly XName MemSourceIsLocked = MemSourceNs + "locked";
        public static readonly XName MemSourceParaId = MemSourceNs + "para-id";
        public static readonly XName MemSourceMark = MemSourceNs + "mark";
        public static readonly XName MemSourceOpenMarkContent = MemSourceNs + "open-mark-content";
        public static readonly XName MemSourceCloseMarkContent = MemSourceNs + "close-mark-content";
        public static readonly XName MemSourceCtxPreviewMetadata = MemSourceNs + "in-ctx-preview-metadata";
        public static readonly XName MemSourceTuMetadata = MemSourceNs + "tunit-metadata";
        public static readonly XName MemSourceTuTargetMetadata = MemSourceNs + "tunit-target-metadata";
        public static readonly XName MemSourceContent = MemSourceNs + "content";
        public static readonly XNamespace TxlfNs = "http://www.gs4tr.org/schema/xliff-ext";
        /// <summary>
        /// Unlike its neighbours, this is a plain prefix string rather than an XName or XNamespace.
        /// </summary>
        public static readonly string TxlfNsPrefix = "gs4tr";
        public static readonly XName TxlfScore = TxlfNs + "score";
        public static readonly XName TxlfLocked = TxlfNs + "locked";
        

        /// <summary>
        /// Every instance field except Version is assigned in the constructor from the chosen
        /// namespace. All of them are readonly, so an instance's names never change after
        /// construction.
        /// </summary>
        public readonly XNamespace Ns;
        public readonly XName File;
        public readonly XName Original;
        public readonly XName Header;
        public readonly XName Tool;
        public readonly XName ToolName;
        public readonly XName SourceLanguage;
        public readonly XName TargetLanguage;
        public readonly XName Body;
        public readonly XName TransUnit;
        public readonly XName Translate;
        public readonly XName Source;
        public readonly XName SegSource;
        public readonly XName Target;
        public readonly XName Mrk;
        public readonly XName Id;
        /// <summary>
        /// This is the only instance name set by its initializer instead of the constructor, so it
        /// stays the unqualified attribute name "version" for every namespace.
        /// </summary>
        public readonly XName Version = "version";
        public readonly XName Name;
        public readonly XName Mid;
        public readonly XName Mtype;
        public readonly XName G;
        public readonly XName Ph;
        public readonly XName X;
        public readonly XName Bpt;
        public readonly XName Bx;  
        public readonly XName Ept;
        public readonly XName Ex;
        public readonly XName It;
        public readonly XName Pos;        
        public readonly XName StateQualifier;
        public readonly XName Ctype;
        public readonly XName Rid;
        public readonly XName Group;
        public readonly XName State;

        /// <summary>
        /// Shared 1.2 instance. Static initializers run in textual order, so XliffNs12 is already
        /// set when this runs; moving this line above it would hand the constructor a null
        /// namespace.
        /// </summary>
        public static readonly XliffNames Default = new XliffNames(XliffNs12);

        /// <summary>
        /// Element names are joined to xliffNamespace and attribute names are not. With the 1.2
        /// namespace, for example, File becomes {urn:oasis:names:tc:xliff:document:1.2}file, while
        /// Original stays plain "original", and both still match on a 1.1 document built with the
        /// 1.1 namespace.
        /// </summary>
        internal XliffNames(XNamespace xliffNamespace)
        {
            Ns = xliffNamespace;
            File = xliffNamespace + "file";
            Original = "original";
            Header = xliffNamespace + "header";
            Tool = xliffNamespace + "tool";
            ToolName = "tool-name";
            SourceLanguage = "source-language";
            TargetLanguage = "target-language";
            Body = xliffNamespace + "body";
            TransUnit = xliffNamespace + "trans-unit";
            Translate = "translate";
            Source = xliffNamespace + "source";
            SegSource = xliffNamespace + "seg-source";
            Target = xliffNamespace + "target";
            Mrk = xliffNamespace + "mrk";
            Id = "id";
            Name = "name";
            Mid = "mid";
            Mtype = "mtype";
            G = xliffNamespace + "g";
            Ph = xliffNamespace + "ph";
            X = xliffNamespace + "x";
            Bpt = xliffNamespace + "bpt";
            Bx = xliffNamespace + "bx";
            Ept = xliffNamespace + "ept";
            Ex = xliffNamespace + "ex";
            It = xliffNamespace + "it";
            Pos = "pos";            
            StateQualifier = "state-qualifier";
            Rid = "rid";
            Ctype = "ctype";
            Group = xliffNamespace + "group";
            State = "state";
        }

        /// <summary>
        /// AltTrans is fixed to the 1.2 namespace whichever instance is in use, and match-quality
        /// and note are unqualified, so these names do not follow the namespace chosen for an
        /// instance.
        /// </summary>
        public static class Xtm
        {
            public static readonly XName AltTrans = XliffNs12 + "alt-trans";
            public static readonly XName MatchQuality = XName.Get("match-quality");
            public static readonly XName Note = XName.Get("note");
        }
    }
}
