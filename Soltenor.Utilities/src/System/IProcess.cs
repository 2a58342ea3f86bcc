/*
 * Starts processes from a path or from start info, and returns a list of strings for a given path.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Soltenor.Utilities.System
{
    public interface IProcess
    {
        bool Start(ProcessStartInfo info);
        bool Start(string path);
        List<string> GetLocked(string path);
    }
}
