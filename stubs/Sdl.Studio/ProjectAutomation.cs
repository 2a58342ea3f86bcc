// Stand-in for Trados Studio's Sdl.ProjectAutomation.Core / .FileBased (projects, their files and info),
// Sdl.Core.Globalization (languages) and Sdl.Core.PluginFramework (the plug-in attribute).
using System;
using System.Globalization;
using Sdl.Core.Globalization;
using Sdl.ProjectAutomation.Core;

namespace Sdl.Core.Globalization
{
    public class Language
    {
        public Language(string isoAbbreviation) { CultureInfo = new CultureInfo(isoAbbreviation); }

        public CultureInfo CultureInfo { get; }
    }
}

namespace Sdl.Core.PluginFramework
{
    /// <summary>Marks an assembly as a Studio plug-in, by name.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace Sdl.ProjectAutomation.Core
{
    /// <summary>A file of a project, with where it lies on this machine.</summary>
    public class ProjectFile
    {
        public ProjectFile(string localFilePath) { LocalFilePath = localFilePath; }

        public string LocalFilePath { get; }
    }

    public class ProjectInfo
    {
        public string LocalProjectFolder { get; set; }
        public Language[] TargetLanguages { get; set; }
    }
}

namespace Sdl.ProjectAutomation.FileBased
{
    /// <summary>A project kept in a local folder.</summary>
    public class FileBasedProject
    {
        private readonly ProjectInfo _projectInfo;

        public FileBasedProject(ProjectInfo projectInfo) { _projectInfo = projectInfo; }

        public ProjectInfo GetProjectInfo() => _projectInfo;
    }
}
