/*
 * Contract for running Soltenor with a set of paths, a profile path and a start-check flag.
 */
using System.Collections;
using System.Collections.Generic;

namespace Soltenor.Plugin.Services
{
    public interface IProcessPluginService
    {
        void RunSoltenor(IEnumerable<string> paths, string profilePath, bool startCheck);
    }
}
