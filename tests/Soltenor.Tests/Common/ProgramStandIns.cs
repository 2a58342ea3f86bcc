using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Infrastructure.Services;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Services.Interfaces;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Presentation.Projects;
using Soltenor.Presentation.Projects.Services.Interfaces;

namespace Soltenor.Tests.Common
{
    /// <summary>
    /// Test parts standing for program services whose real parts cannot be made under Mono, as
    /// their types name WPF types.
    /// </summary>
    public static class ProgramStandIns
    {
        public static readonly Type[] Types = { typeof(RecordedProblems), typeof(NoProject), typeof(ProgramNames), typeof(CompiledResources) };

        /// <summary>
        /// Stands for the problems service, whose real one shows a WPF dialog (not here): keeps
        /// the problems the checks report.
        /// </summary>
        [Export(typeof(IProblemsService))]
        public sealed class RecordedProblems : IProblemsService
        {
            private readonly List<Problem> _problems = new List<Problem>();

            public void Add(Problem problem) => _problems.Add(problem);
            public void AddRange(IEnumerable<Problem> problems) => _problems.AddRange(problems);
            public void ShowProblems(ISettingsContainer settings) => Take();

            public List<Problem> Take()
            {
                var problems = _problems.ToList();
                _problems.Clear();
                return problems;
            }
        }

        /// <summary>
        /// Stands for the project service, whose real one needs the WPF message service (not here)
        /// and reads the profile on creation, which stops at the licence guard: no project is open,
        /// as when files are checked without one (reports read the unsaved project's name).
        /// </summary>
        [Export(typeof(IProjectService))]
        public sealed class NoProject : IProjectService
        {
            public Project CurrentProject => Project.Empty;
            public bool IsProjectLoaded => false;
            public bool HasUnsavedWork => false;
            public Task LoadAsync(string projectPath, bool setChanged = false) => throw new NotSupportedException();
            public void Unload(bool loadDefaultProfile = true) { }
            public Task SaveAsync() => throw new NotSupportedException();
            public Task SaveAsync(string projectPath) => throw new NotSupportedException();
            public IEnumerable<Project> GetRecentProjects() => Enumerable.Empty<Project>();
            public void RemoveInvalidProjectFromRecentList(string projectPath) { }
        }

        /// <summary>
        /// Stands for the common settings, whose real ones keep the rest in a settings class that
        /// holds a WPF window state (not here): the program's company and application names,
        /// which the application data folder is named after, and the default view.
        /// </summary>
        [Export(typeof(ICommonSettings))]
        public sealed class ProgramNames : ICommonSettings
        {
            public string CompanyName => "Dorvilio";
            public string ApplicationName => "Soltenor";
            public int TagMode { get; set; }
            public bool ShowSpaces { get; set; }
            public bool ShowComments { get; set; }
            public bool IsFirstLaunch { get; set; }
            public string SegmentFontFamily { get; set; }
            public double SegmentFontSize { get; set; }
            public bool WrapText { get; set; }
        }

        /// <summary>
        /// Stands for the application resources, whose real service reads them with WPF's pack
        /// loader: they are read from the assemblies' compiled WPF resources, which it reads.
        /// </summary>
        [Export(typeof(IApplicationResourceService))]
        public sealed class CompiledResources : IApplicationResourceService
        {
            public Stream GetStartupProfile() => Read(typeof(IProfileService).Assembly, "profiles/startup.vprofile");

            public Stream GetCultureSettings() => Read(typeof(IApplicationResourceService).Assembly, "appsettings/culturesettings.vprofile");

            private static Stream Read(Assembly assembly, string name) => new ResourceManager(assembly.GetName().Name + ".g", assembly).GetStream(name);
        }
    }
}
