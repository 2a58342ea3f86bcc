/*
 * Contract for listing files as strings, either all of the project's files or only the selected
 * ones.
 */
using System;
using System.Collections.Generic;
using Sdl.ProjectAutomation.Core;

namespace Soltenor.Plugin.Services
{
    public interface ISdlService
    {
        IEnumerable<String> GetProjectFiles();
        IEnumerable<String> GetSelectedFiles();
    }
}
