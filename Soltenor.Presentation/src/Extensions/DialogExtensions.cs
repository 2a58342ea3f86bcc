/*
 * Gets the folder that holds the file a dialog selected, from a standard FileDialog or from the
 * IFileDialog interface.
 */
using Microsoft.Win32;
using Pri.LongPath;
using System.Linq;
using Soltenor.Presentation.CustomControls;

namespace Soltenor.Presentation.Extensions {

    public static class DialogExtensions {

        public static string GetSelectedDirectory(this FileDialog dialog) => Path.GetDirectoryName(dialog.FileName);

        public static string GetSelectedDirectory(this IFileDialog dialog) {
            string firstFilename;
            try {
                // If reading FileNames throws, the single FileName is used instead. An empty list
                // gives null, and so a null result.
                firstFilename = dialog.FileNames.FirstOrDefault();
            } catch {
                firstFilename = dialog.FileName;
            }
            if (firstFilename == null) {
                return null;
            }
            return Path.GetDirectoryName(firstFilename);
        }

    }

}
