/*
 * Checks, creates and lists files in directories, optionally filtered by pattern and searched
 * recursively.
 */
using System.IO;

namespace Soltenor.Utilities.System
{
    public interface IDirectory
    {
        bool Exists(string path);
        string[] GetFiles(string path);
        void Create(string path);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
    }
}
