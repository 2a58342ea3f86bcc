/*
 * Keeps up to five recent profile paths, newest first, in a list read lazily from the history file
 * on first use. Adding moves a path to the front and trims the tail. Every add, and every removal
 * that finds the path, rewrites the whole file. Read failures give an empty history, and write
 * failures are logged without stopping the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Profiles.Implementations
{
    /// <summary>
    /// The recently used profiles, newest first, kept in the recent profiles file one path a line.
    /// </summary>
    [Export(typeof(IProfileHistoryService))]
    internal class ProfileHistoryService : IProfileHistoryService
    {
        private const int LimitProfilesInHistory = 5;
        private readonly ISystemUtils _systemUtils;
        private readonly IConfigSettings _settings;
        private readonly Lazy<List<Profile>> _recentProfiles;

        [ImportingConstructor]
        public ProfileHistoryService(ISystemUtils systemUtils, IConfigSettings settings)
        {
            _systemUtils = systemUtils;
            _settings = settings;
            // Take keeps only the first five lines of a longer file.
            _recentProfiles = new Lazy<List<Profile>>(() => GetHistory().Take(LimitProfilesInHistory).ToList());
        }

        public IEnumerable<Profile> GetProfilesHistory()
        {
            return _recentProfiles.Value;
        }

        public void AddProfileToHistory(string path)
        {
            // Removing the existing entry first keeps a path from appearing twice; for example,
            // with [A,B,C], adding B gives [B,A,C].
            _recentProfiles.Value.RemoveAll(x => x.Path == path);
            // Count reaches five here only when the path was new and the list full; dropping index
            // 4, the oldest, leaves room so the list stays at five.
            if (_recentProfiles.Value.Count >= LimitProfilesInHistory)
                _recentProfiles.Value.RemoveAt(LimitProfilesInHistory - 1);
            _recentProfiles.Value.Insert(0, new Profile(path));
            Save();
        }

        public void RemoveProfileFromHistory(string path)
        {
            if (_recentProfiles.Value.RemoveAll(x => x.Path == path) > 0)
                Save();
        }

        private void Save()
        {
            try
            {
                _systemUtils.File.WriteAllLines(_settings.Paths.AppDataRecentProfiles, _recentProfiles.Value.Select(x => x.Path));
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
            {
                // Only access and IO errors are caught; the in-memory list keeps the change either
                // way.
                CrashFileLogger.LogToFile(ex, "ProfileHistoryService.Save");
            }
        }

        private IEnumerable<Profile> GetHistory()
        {
            try
            {
                if (!_systemUtils.File.Exists(_settings.Paths.AppDataRecentProfiles))
                    return Enumerable.Empty<Profile>();
                return _systemUtils.File.ReadAllLines(_settings.Paths.AppDataRecentProfiles).Select(x => new Profile(x));
            }
            catch
            {
                return Enumerable.Empty<Profile>();
            }
        }
    }
}
