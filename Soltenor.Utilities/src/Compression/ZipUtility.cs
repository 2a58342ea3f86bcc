/*
 * Extracts every entry of a zip archive into a destination folder, creating directory entries and
 * overwriting existing files. Each entry's resolved path is checked against the normalized
 * destination first. An entry that resolves outside it stops extraction with an IOException, and
 * entries extracted before it stay on disk.
 */
using System.ComponentModel.Composition;
using Ionic.Zip;
using Pri.LongPath;
using FileMode = System.IO.FileMode;
using IOException = System.IO.IOException;
using StringComparison = System.StringComparison;

namespace Soltenor.Utilities.Compression
{
    /// <inheritdoc />
    [Export(typeof(IZipUtility))]
    internal class ZipUtility : IZipUtility
    {
        public void Decompress(string path, string decompressPath)
        {
            // An empty or null destination means the current directory. Trailing separators are
            // trimmed so the prefix check in GetEntryPath compares like with like.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(decompressPath) ? "." : decompressPath)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            using (var zip = new ZipFile(path))
            {
                foreach (ZipEntry zipItem in zip.Entries)
                {
                    var newPath = GetEntryPath(basePath, decompressPath, zipItem.FileName);
                    if (zipItem.IsDirectory)
                    {
                        Directory.CreateDirectory(newPath);
                    }
                    else
                    {
                        using (var fs = File.Open(newPath, FileMode.Create))
                        {
                            zipItem.Extract(fs);
                        }
                    }
                }
            }
        }

        private static string GetEntryPath(string basePath, string decompressPath, string entryName)
        {
            var fullPath = Path.GetFullPath(Path.Combine(decompressPath, entryName));
            var trimmed = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Accepts the base itself or anything under the base plus a separator. The separator
            // keeps C:\out from matching C:\output\x, and the comparison ignores case.
            if (!trimmed.Equals(basePath, StringComparison.OrdinalIgnoreCase) &&
                !fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Zip entry '" + entryName + "' is outside of the destination folder.");
            }

            return fullPath;
        }
    }
}
