/*
 * Keeps the most recently used project paths, newest first and capped at five, and stores them in
 * the recent-projects file as one path per line. The list is read on first use. If that file is
 * missing, a file from an older location under local app data is copied over and deleted before
 * the read. Adding a path moves it to the front, or inserts it there and drops the oldest entry
 * when the list is full. Both adding and removing rewrite the whole file. Access and I/O errors
 * during writes are logged, not thrown, so the in-memory list can differ from the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Projects.Services.Implementations
{
    [Export(typeof(IProjectHistoryService))]
    internal class ProjectHistoryService : IProjectHistoryService
    {
        private const int LimitProjectsInHistory = 5;
        private readonly ISystemUtils _systemUtils;
        private readonly IConfigSettings _settings;
        /// <summary>
        /// Built on first access by any public member; after that, every call edits this same list
        /// in place.
        /// </summary>
        private readonly Lazy<List<Project>> _recentProjects;

        [ImportingConstructor]
        public ProjectHistoryService(ISystemUtils systemUtils, IConfigSettings settings)
        {
            _systemUtils = systemUtils;
            _settings = settings;
            // Take caps a longer file at five entries, so the in-memory list never starts above
            // the limit.
            _recentProjects = new Lazy<List<Project>>(() => GetHistory().Take(LimitProjectsInHistory).ToList());
        }

        public IEnumerable<Project> GetProjectsHistory()
        {
            return _recentProjects.Value;
        }

        public void AddProjectToHistory(string path)
        {
            // Paths are matched by exact string comparison, so the same file written with
            // different letter case counts as a separate entry.
            var existing = _recentProjects.Value.Find(x => x.Path == path);
            if (existing != null)
            {
                _recentProjects.Value.Remove(existing);
            }

            // With five entries A..E and a new path F, index 4 (E, the oldest) is removed and F is
            // inserted first, giving F, A, B, C, D. If F was already listed, removing it above
            // brings the count to four, so nothing else is dropped.
            if (_recentProjects.Value.Count >= LimitProjectsInHistory)
            {
                _recentProjects.Value.RemoveAt(LimitProjectsInHistory - 1);
            }

            _recentProjects.Value.Insert(0, new Project(path));

            try
            {
                // Overwrites the file with the full list in newest-first order.
                _systemUtils.File.WriteAllLines(_settings.Paths.AppDataRecentProjects, _recentProjects.Value.Select(x => x.Path));
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, "ProjectHistoryService.Save");
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, "ProjectHistoryService.Save");
            }
        }

        public void RemoveProjectFromHistory(string projectPath)
        {
            var projectToRemove = _recentProjects.Value.FirstOrDefault(x => x.Path == projectPath);
            // An unknown path changes nothing and leaves the file as it is.
            if (projectToRemove == null) return;

            _recentProjects.Value.Remove(projectToRemove);

            try
            {
                _systemUtils.File.WriteAllLines(_settings.Paths.AppDataRecentProjects, _recentProjects.Value.Select(x => x.Path));
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, "ProjectHistoryService.Save");
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, "ProjectHistoryService.Save");
            }
        }

        private IEnumerable<Project> GetHistory()
        {
            try
            {
                // Migration runs only when the current file is absent, so an existing file is
                // never replaced by the old one.
                if (!_systemUtils.File.Exists(_settings.Paths.AppDataRecentProjects))
                    MigrateRecentProjects();
                
                return _systemUtils.File.ReadAllLines(_settings.Paths.AppDataRecentProjects).Select(x => new Project(x));
            }
            catch
            {
                // Any failure while reading gives an empty history instead of an exception.
                return Enumerable.Empty<Project>();
            }
        }

        private void MigrateRecentProjects()
        {
            // The old file sits at LocalApplicationData\soltenor\recent.
            var oldAppDataRecentProjectLocation = _systemUtils.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "soltenor", "recent");

            if (!_systemUtils.File.Exists(oldAppDataRecentProjectLocation))
            {
                return;
            }

            try
            {
                var directoryName = _systemUtils.Path.GetDirectory(_settings.Paths.AppDataRecentProjects);
                // Creates the target folder first so that the copy has a place to write.
                if (!string.IsNullOrEmpty(directoryName) && !_systemUtils.Directory.Exists(directoryName))
                    _systemUtils.Directory.Create(directoryName);

                // Copying comes before deleting, so if the copy fails the old file stays in place
                // and the error is only logged.
                _systemUtils.File.Copy(oldAppDataRecentProjectLocation, _settings.Paths.AppDataRecentProjects);
                _systemUtils.File.Delete(oldAppDataRecentProjectLocation);
            }
            catch (Exception e)
            {
                CrashFileLogger.LogToFile(e, "ProjectHistoryService.MigrateRecentProjects");
            }
        }
    }
}
