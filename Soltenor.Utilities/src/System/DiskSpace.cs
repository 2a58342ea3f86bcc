using System;
using System.IO;

namespace Soltenor.Utilities.System
{
    public static class DiskSpace
    {
        /// <summary>
        /// Free space available to the user on the drive holding <paramref name="path"/>; false when
        /// it cannot be told.
        /// </summary>
        public static bool TryGetAvailableFreeSpace(string path, out long availableFreeSpace)
        {
            availableFreeSpace = 0;
            try
            {
                var root = global::System.IO.Path.GetPathRoot(global::System.IO.Path.GetFullPath(path));
                if (string.IsNullOrEmpty(root))
                    return false;
                availableFreeSpace = new DriveInfo(root).AvailableFreeSpace;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
