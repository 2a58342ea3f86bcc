/*
 * Remembers a set of file paths and reports whether a later list holds any path outside it. Null
 * lists and empty names are ignored, and paths compare case-insensitively.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Core.Licensing
{
    /// <summary>
    /// The files of the current check covered by a confirmed license start.
    /// </summary>
    public sealed class ConfirmedFileSet
    {
        private readonly object _sync = new object();
        private HashSet<string> _files;

        public bool HasNewFiles(IEnumerable<string> files)
        {
            var current = Normalize(files);
            // Before any Remember, any non-empty name counts as new; afterwards only names absent
            // from the set do, so after remembering "A.cs" the name "a.cs" is not new.
            lock (_sync)
                return _files == null ? current.Count > 0 : current.Any(f => !_files.Contains(f));
        }

        public void Remember(IEnumerable<string> files)
        {
            // Each call replaces the previous set rather than adding to it.
            var memory = new HashSet<string>(Normalize(files), System.StringComparer.OrdinalIgnoreCase);
            lock (_sync)
                _files = memory;
        }

        private static List<string> Normalize(IEnumerable<string> files)
        {
            return (files ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrEmpty(f)).ToList();
        }
    }
}
