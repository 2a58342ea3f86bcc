/*
 * Declares the single-file operations that callers use in place of static System.IO.File calls.
 * FileAdapter implements each member as a direct File call; only Create adds steps of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Soltenor.Utilities.System
{
    public interface IFile
    {
        bool Exists(string path);
        void Delete(string path);
        /// <summary>
        /// When overwrite is false, an existing destination makes the copy fail rather than be
        /// replaced.
        /// </summary>
        void Copy(string source, string destination, bool overwrite = false);
        void Move(string source, string destination);
        /// <summary>
        /// Puts source in place of destination and keeps the old destination under the backup name.
        /// </summary>
        void Replace(string source, string destination, string backup);
        /// <summary>
        /// Makes the folder when missing, then an empty file (an existing file is kept).
        /// </summary>
        void Create(string path);
        Stream OpenRead(string path);
        byte[] ReadAllBytes(string path);
        string[] ReadAllLines(string path);
        string ReadAllText(string path);
        void WriteAllBytes(string path, byte[] bytes);
        void WriteAllLines(string path, IEnumerable<string> lines);
        FileAttributes GetAttributes(string path);
        DateTime GetCreationTime(string path);
    }
}
