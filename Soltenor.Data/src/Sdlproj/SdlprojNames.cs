using System.Xml.Linq;

namespace Soltenor.Data.Formats.Sdlproj
{
    /// <summary>
    /// Element and attribute names of a project file; the project file uses no namespace.
    /// </summary>
    internal static class SdlprojNames
    {
        public static readonly XName LanguageDirection = "LanguageDirection";
        public static readonly XName SourceLanguageCode = "SourceLanguageCode";
        public static readonly XName TargetLanguageCode = "TargetLanguageCode";
        public static readonly XName LanguageFile = "LanguageFile";
        public static readonly XName FileVersion = "FileVersion";
        public static readonly XName VersionNumber = "VersionNumber";
        public static readonly XName PhysicalPath = "PhysicalPath";
    }
}
