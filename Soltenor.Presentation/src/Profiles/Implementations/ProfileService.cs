using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Soltenor.Core.Infrastructure.Services;
using Soltenor.Core.AppSettings;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Profiles.Implementations
{
    [Export(typeof(IProfileService))]
    internal class ProfileService : IProfileService
    {
        private readonly IAppSettingsService _settingsService;
        private readonly IProfileHistoryService _profileHistoryService;
        private readonly IProfileLoader _profileLoader;
        private readonly IConfigSettings _settings;
        private readonly ISystemUtils _systemUtils;
        private readonly IApplicationResourceService _applicationResourceService;
        private readonly IEventBus _eventBus;
        private readonly IMessageService _messageService;

        /// <summary>
        /// Guards against infinite recursion in HandleCorruptedProfile.
        /// </summary>
        [ThreadStatic] private static bool _handlingCorruption;

        /// <summary>
        /// Byte snapshot of the profile state at load or last export, used for change tracking.
        /// </summary>
        private byte[] _profileBaseline;

        [ImportingConstructor]
        public ProfileService(IAppSettingsService settingsService,
                              IProfileHistoryService profileHistoryService,
                              IProfileLoader profileLoader,
                              IConfigSettings settings,
                              ISystemUtils systemUtils,
                              IApplicationResourceService applicationResourceService,
                              IEventBus eventBus,
                              IMessageService messageService)
        {
            _settingsService = settingsService;
            _profileHistoryService = profileHistoryService;
            _profileLoader = profileLoader;
            _settings = settings;
            _systemUtils = systemUtils;
            _applicationResourceService = applicationResourceService;
            _eventBus = eventBus;
            _messageService = messageService;
            InitializeStartupProfile();
        }

        /// <summary>
        /// Loads the default profile synchronously. If the profile is corrupted it is replaced
        /// with the embedded resource and the app continues with default settings.
        /// </summary>
        private void InitializeStartupProfile()
        {
            // An existing default on disk is loaded through the path overload, which handles its
            // own corruption recovery.
            if (_systemUtils.File.Exists(_settings.Paths.AppDataDefaultProfile))
            {
                Load(_settings.Paths.AppDataDefaultProfile);
                return;
            }

            // No user default profile yet — load from embedded resource and save as default.
            byte[] profileData;
            try
            {
                // The stream is read in one Read call sized to its full Length, so the resource
                // stream must report a length that fits in an int.
                Stream embeddedStream = _applicationResourceService.GetStartupProfile();
                profileData = new byte[embeddedStream.Length];
                embeddedStream.Read(profileData, 0, (int)embeddedStream.Length);
            }
            catch (Exception ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(InitializeStartupProfile) + ".ReadEmbedded");
                // If the embedded profile cannot be read, start with empty settings rather than
                // fail construction. Nothing is written to disk in that case.
                _settingsService.Load(new SettingsContainer());
                return;
            }

            // Write to disk first, then load the data.
            try
            {
                // A failed write is only logged. The in-memory data is still loaded below, and the
                // next start will try the write again because the file is still absent.
                _systemUtils.File.WriteAllBytes(_settings.Paths.AppDataDefaultProfile, profileData);
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(InitializeStartupProfile) + ".Write");
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(InitializeStartupProfile) + ".Write");
            }

            // Loading from bytes rather than from the written file means startup does not depend
            // on the write succeeding.
            Load(profileData);
        }

        /// <summary>
        /// Loads a profile from the specified path and applies it to the current application settings.
        /// If the profile is corrupted, it is deleted and replaced with the default profile.
        /// For user-chosen profiles, the default profile is used as fallback.
        /// </summary>
        /// <param name="path">The path to the profile file to load.</param>
        /// <param name="setProjectChanged">Whether to mark the project as changed after loading.</param>
        /// <param name="throwOnCorruption">
        /// When <see langword="true"/>, rethrow <see cref="ProfileCorruptedException"/> after cleanup instead of recursing.
        /// Pass <see langword="true"/> from user-initiated import.
        /// </param>
        public void Load(string path, bool setProjectChanged = false, bool throwOnCorruption = false)
        {
            try
            {
                using (AppSettingEventSuppression.Suppress())
                {
                    ISettingsContainer settings = _profileLoader.Load(path);
                    _settingsService.Load(settings);
                }
            }
            catch (ProfileCorruptedException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(Load) + ".ProfileCorrupted");
                // Recovery loads the default or embedded profile, which resets the baseline and
                // publishes ProfileLoadedMessage itself. That is why this branch returns before
                // the baseline reset and publish below, which would otherwise report the corrupt
                // path as the loaded profile.
                if (IsDefaultProfilePath(path))
                {
                    HandleCorruptedProfile();
                }
                else
                {
                    LoadDefaultOrEmbedded();
                }
                // Import passes true so the caller learns the chosen file was rejected and skips
                // adding it to history. Settings are already replaced by the default at this
                // point.
                if (throwOnCorruption)
                {
                    throw;
                }
                return;
            }
            catch
            {
                // Any other non-user corruption: replace and continue with built-in default.
                try
                {
                    if (IsDefaultProfilePath(path) && _systemUtils.File.Exists(_settings.Paths.AppDataDefaultProfile))
                    {
                        _systemUtils.File.Delete(_settings.Paths.AppDataDefaultProfile);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(Load) + ".DeleteCorruptProfile");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(Load) + ".DeleteCorruptProfile");
                }

                // CreateDefaultProfile only writes when the file is absent, so it rewrites the
                // default only when the delete above succeeded or the file was already gone.
                CreateDefaultProfile();
                if (IsDefaultProfilePath(path))
                {
                    LoadFromEmbeddedResource();
                }
                else
                {
                    LoadDefaultOrEmbedded();
                }
                throw;
            }

            // Clearing to null makes the next IsProfileModified read adopt the freshly loaded
            // state as the baseline. The load runs under event suppression, so taking a snapshot
            // here could catch a half-applied state.
            ResetBaseline();

            if (setProjectChanged)
            {
                _eventBus.Publish(new ProjectChangedMessage
                                  {
                                      NeedSave = true
                                  });
            }

            // Only the file name without extension is published. For example,
            // "C:\\p\\Legal.vprofile" is published as "Legal".
            _eventBus.Publish(new ProfileLoadedMessage(_systemUtils.Path.GetFileNameWithoutExtension(path)));
        }

        /// <summary>
        /// Loads a profile from raw data and applies it to the current application settings.
        /// If the profile is corrupted, it is deleted and replaced with the default profile.
        /// </summary>
        /// <param name="data">The profile data to load.</param>
        public void Load(byte[] data)
        {
            // The baseline reset and ProfileLoadedMessage happen outside the suppression scope and
            // only after settings were actually applied.
            bool loaded = false;
            try
            {
                using (AppSettingEventSuppression.Suppress())
                {
                    ISettingsContainer settings = _profileLoader.Load(data);
                    // A null container from the loader is ignored: settings, baseline and messages
                    // stay as they were, and no exception is raised.
                    if (settings != null)
                    {
                        _settingsService.Load(settings);
                        loaded = true;
                    }
                }

                if (loaded)
                {
                    ResetBaseline();
                    // A null name marks a profile with no file behind it, either embedded data or
                    // raw bytes.
                    _eventBus.Publish(new ProfileLoadedMessage(null));
                }
            }
            catch (ProfileCorruptedException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(Load) + ".ProfileCorrupted");
                HandleCorruptedProfile();
            }
        }

        /// <summary>
        /// Saves the current application settings to raw data.
        /// </summary>
        /// <returns>The serialized profile data.</returns>
        public byte[] Save() => _profileLoader.Save(_settingsService.Settings);

        /// <summary>
        /// Gets a value indicating whether the profile was modified.
        /// </summary>
        public bool IsProfileModified
        {
            get
            {
                // During a suppression scope (Load / corruption recovery) the settings are
                // still being applied. Treat as unmodified until the scope exits.
                if (AppSettingEventSuppression.IsSuppressed)
                {
                    return false;
                }

                try
                {
                    byte[] snapshot = Snapshot();
                    // A null baseline means ResetBaseline was called. The first snapshot taken
                    // afterwards becomes the reference, so whatever state exists at that moment
                    // counts as saved.
                    if (_profileBaseline == null)
                    {
                        // First observation after a reset — adopt current state as the
                        // baseline without treating it as an unsaved change.
                        _profileBaseline = snapshot;
                        return false;
                    }

                    return !BytesEqual(_profileBaseline, snapshot);
                }
                catch (Exception ex)
                {
                    CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(IsProfileModified));
                    return false;
                }
            }
        }

        /// <summary>
        /// Captures the current settings as byte data for later comparison.
        /// </summary>
        private byte[] Snapshot() => _profileLoader.Snapshot(_settingsService.Settings);

        /// <summary>
        /// Sets the current settings as the baseline, clearing the modified state.
        /// </summary>
        public void ResetBaseline() => _profileBaseline = null;

        /// <summary>
        /// Compares element by element. Same reference counts as equal, null against non-null as
        /// different, and differing lengths as different without scanning.
        /// </summary>
        private static bool BytesEqual(byte[] a, byte[] b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (a == null || b == null || a.Length != b.Length)
            {
                return false;
            }

            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the current application as default.
        /// </summary>
        public void SetAsDefault()
        {
            try
            {
                // A write failure is logged and swallowed, and the baseline is kept. The profile
                // therefore still reads as modified.
                _profileLoader.Save(_settingsService.Settings, _settings.Paths.AppDataDefaultProfile);
                ResetBaseline();
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + ".SaveDefault");
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + ".SaveDefault");
            }
        }

        /// <summary>
        /// Gets the recently used profiles.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Profile> GetRecentProfiles() => _profileHistoryService.GetProfilesHistory();

        /// <summary>
        /// Imports the profile from specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public void Import(string path)
        {
            // History is updated only when Load returns normally. Corruption and other load
            // failures rethrow, so a rejected file never enters the recent list.
            Load(path, throwOnCorruption: true);
            _profileHistoryService.AddProfileToHistory(path);
        }

        /// <summary>
        /// Exports the profile to the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public void Export(string path)
        {
            // Saving to a user path and resetting the baseline makes the exported state count as
            // saved. If Save throws, neither the baseline nor the history is touched.
            _profileLoader.Save(_settingsService.Settings, path);
            ResetBaseline();
            _profileHistoryService.AddProfileToHistory(path);
        }

        /// <summary>
        /// Clears the application settings to a new profile
        /// </summary>
        public void Clear()
        {
            // An empty container replaces all settings. ProjectChangedMessage flags the project as
            // needing a save, unlike an ordinary Load.
            _settingsService.Load(new SettingsContainer());
            ResetBaseline();
            _eventBus.Publish(new ProjectChangedMessage
                              {
                                  NeedSave = true
                              });
            _eventBus.Publish(new ProfileLoadedMessage(null));
        }

        /// <summary>
        /// Loads the default profile.
        /// </summary>
        public void LoadDefault()
        {
            Load(_settings.Paths.AppDataDefaultProfile);
        }

        private void LoadDefaultOrEmbedded()
        {
            if (_systemUtils.File.Exists(_settings.Paths.AppDataDefaultProfile))
            {
                Load(_settings.Paths.AppDataDefaultProfile);
                return;
            }

            LoadFromEmbeddedResource();
        }

        private void LoadFromEmbeddedResource()
        {
            // This call runs outside any try block, so a failure reading the embedded resource
            // reaches the caller of the recovery path.
            Stream resourceStream = _applicationResourceService.GetStartupProfile();
            byte[] resourceData = new byte[resourceStream.Length];
            resourceStream.Read(resourceData, 0, (int)resourceStream.Length);
            Load(resourceData);
        }

        public void RemoveInvalidProfileFromRecentList(string profilePath)
            => _profileHistoryService.RemoveProfileFromHistory(profilePath);

        private bool IsDefaultProfilePath(string path)
            => string.Equals(path, _settings.Paths.AppDataDefaultProfile, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Handles profile corruption: deletes the corrupted default profile, recreates it from the
        /// embedded resource and loads it, falling back to the embedded resource directly.
        /// </summary>
        private void HandleCorruptedProfile()
        {
            // Re-entry on this thread means recovery itself hit a corrupted profile (the recreated
            // default or the embedded resource). Fall back to an empty settings container instead
            // of recursing again.
            if (_handlingCorruption)
            {
                _settingsService.Load(new SettingsContainer());
                return;
            }

            _handlingCorruption = true;
            try
            {
                bool defaultDeleted = TryDeleteCorruptedDefaultProfile();
                CreateDefaultProfile();

                // A failed delete plus a file that still exists means the default on disk is the
                // corrupt one, so loading it would raise ProfileCorruptedException and bring us
                // straight back here. Use the embedded resource directly instead.
                if (!defaultDeleted && _systemUtils.File.Exists(_settings.Paths.AppDataDefaultProfile))
                {
                    // Corrupt default could not be removed (locked, permissions): never retry the user path — infinite recursion.
                    LoadFromEmbeddedResource();
                    return;
                }

                LoadDefaultOrEmbedded();
            }
            finally
            {
                // Reset in finally so that an exception escaping recovery does not leave later
                // Load calls on this thread stuck on the empty-container path.
                _handlingCorruption = false;
            }
        }

        /// <summary>
        /// Attempts to delete the corrupted default profile file if it exists.
        /// </summary>
        /// <returns><c>true</c> when the default file is gone or was never present; otherwise <c>false</c>.</returns>
        private bool TryDeleteCorruptedDefaultProfile()
        {
            try
            {
                if (_systemUtils.File.Exists(_settings.Paths.AppDataDefaultProfile))
                {
                    _systemUtils.File.Delete(_settings.Paths.AppDataDefaultProfile);
                }

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(HandleCorruptedProfile));
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(HandleCorruptedProfile));
            }

            return false;
        }

        /// <summary>
        /// Creates the default profile if it doesn't exist.
        /// </summary>
        private void CreateDefaultProfile()
        {
            // An existing file is never overwritten. Callers that need a fresh copy must delete it
            // first.
            if (_systemUtils.File.Exists(_settings.Paths.AppDataDefaultProfile))
            {
                return;
            }

            try
            {
                Stream stream = _applicationResourceService.GetStartupProfile();
                byte[] profileData = new byte[stream.Length];
                stream.Read(profileData, 0, (int)stream.Length);
                _systemUtils.File.WriteAllBytes(_settings.Paths.AppDataDefaultProfile, profileData);
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(CreateDefaultProfile));
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(ProfileService) + "." + nameof(CreateDefaultProfile));
            }
        }
    }
}
