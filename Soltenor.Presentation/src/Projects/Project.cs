/*
 * Represents a project by its file path, deriving its name from the file name and checking on disk
 * whether the file exists; one shared instance stands for the unsaved project.
 */
using Soltenor.Presentation.Resources;

namespace Soltenor.Presentation.Projects
{
    public class Project
    {
        public static Project Empty => _emptyProject;

        private static readonly Project _emptyProject = new Project(Main.UnsavedProjectName);

        public string Name { get; private set; }

        public string Path { get; private set; }

        public bool PhysicallyExists => Pri.LongPath.File.Exists(Path);

        public Project(string projectPath)
        {
            Path = projectPath;
            // For example, a path ending in "plan.proj" gives the name "plan".
            Name = Pri.LongPath.Path.GetFileNameWithoutExtension(projectPath);
        }

        public static Project New()
        {
            // Returns the shared Empty instance, so callers comparing against Project.Empty match
            // it.
            return Empty;
        }
    }
}
