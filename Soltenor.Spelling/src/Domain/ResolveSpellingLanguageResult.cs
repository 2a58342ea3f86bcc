/*
 * Independent flags describing how resolving a spelling language turned out; nothing keeps them
 * mutually exclusive.
 */
namespace Soltenor.Spelling.Domain
{
    public class ResolveSpellingLanguageResult
    {
        public bool IsResolved { get; set; }
        public bool IsCorrupted { get; set; }
        public bool NotSupported { get; set; }
        public bool CannotDownloadDictionary { get; set; }
    }
}
