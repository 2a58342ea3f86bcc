/*
 * Works out where the application keeps its per-user data and hands out named folders and files
 * beneath that root. The root is resolved once, on the first read of AppData, and then cached.
 * Most folder properties combine it with a fixed subfolder, create the folder when it is missing,
 * and log rather than throw when creation fails. File paths such as the default profile or the
 * recent lists are built on those folder properties, so reading them can create the parent folder.
 * Dialog start folders are kept as one delimited string in the local settings store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Domain;
using Soltenor.Presentation.Properties;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof(IPathsSettings))]
    internal class PathsSettings : IPathsSettings
    {
        private readonly ISystemUtils _systemUtils;
        private readonly ICommonSettings _commonSettings;
        /// <summary>
        /// Holds the result of ResolveAppDataPath. It is null until AppData is first read and is
        /// never reset afterwards.
        /// </summary>
        private string _resolvedAppData;
        [ImportingConstructor]
        public PathsSettings(ISystemUtils systemUtils, ICommonSettings commonSettings)
        {
            _systemUtils = systemUtils;
            _commonSettings = commonSettings;
        }

        /// <summary>
        /// Built from AppData without creating anything, unlike the folder properties further down.
        /// </summary>
        public string TerminologyStorageDefaultPath
        {
            get { return Path.Combine(AppData, "terminology-default.vforms"); }
        }
        /// <summary>
        /// The stored text is a list of entries separated by '|', and each entry is a key and a
        /// folder separated by ';'. For example, "2;C:\Work|5;D:\Out" gives two entries. An entry
        /// that does not split into exactly two parts is skipped, so a folder containing ';' drops
        /// its whole entry. Enum.Parse accepts the numeric key the setter writes. A repeated key
        /// makes ToDictionary throw.
        /// </summary>
        public Dictionary<DialogType, string> DialogDirectories
        {
            get
            {
                return Settings.Default.DialogDirectories
                    .Split('|')
                    .Select(x => x.Split(';'))
                    .Where(x => x.Length == 2)
                    .ToDictionary(x => (DialogType) Enum.Parse(typeof(DialogType), x[0]), x => x[1]);        
            }
            // Writes each key as its integer value, joins the entries with '|', and saves the
            // store straight away.
            set
            {
                Settings.Default.DialogDirectories = value
                    .Select(x => string.Format("{0};{1}", (int)x.Key, x.Value))
                    .ToDelimitedString("|");
                Settings.Default.SafeSave();
            }
        }
        /// <summary>
        /// The first read does the disk checks and may create a folder. Every later read returns
        /// the cached path.
        /// </summary>
        public string AppData
        {
            get
            {
                if (_resolvedAppData != null)
                    return _resolvedAppData;

                _resolvedAppData = ResolveAppDataPath();
                return _resolvedAppData;
            }
        }

        /// <summary>
        /// Looks for an existing folder before creating one, so data already kept under Local is
        /// still used even though Roaming comes first. The search order is Roaming\company\app,
        /// then Local\company\app, then the common data folder with the user name appended. The
        /// user name keeps the users of that shared machine-wide folder apart.
        /// </summary>
        private string ResolveAppDataPath()
        {
            var companyName = _commonSettings.CompanyName;
            var appName = _commonSettings.ApplicationName;
            var commonBase = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // 1) Prefer any existing path from known base folders
            Environment.SpecialFolder[] knownBases = new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData };
            foreach (var folder in knownBases)
            {
                var baseFolder = Environment.GetFolderPath(folder);
                // GetFolderPath returns an empty string when the folder is not available. That
                // base is skipped rather than combined into a relative path.
                if (string.IsNullOrEmpty(baseFolder)) continue;
                var candidate = Path.Combine(baseFolder, companyName, appName);
                if (Directory.Exists(candidate))
                    return candidate;
            }
            if (!string.IsNullOrEmpty(commonBase))
            {
                var candidateWithUser = Path.Combine(commonBase, companyName, appName, Environment.UserName);
                if (Directory.Exists(candidateWithUser))
                    return candidateWithUser;
            }

            // 2) Create at first writable: Roaming, then Local, then Common (with username), then Temp
            bool TryCreate(string path, string context)
            {
                // CreateDirectory also succeeds when the folder already exists. Only access and
                // I/O errors become a logged false. Any other exception, such as one for an
                // invalid path, escapes this method and the AppData getter.
                try
                {
                    Directory.CreateDirectory(path);
                    return true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, context);
                    return false; 
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, context);
                    return false; 
                }
            }

            // Uses the same order as the search above, but now creates the folder. CreateDirectory
            // also builds the company folder in between if it is missing.
            foreach (var folder in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData })
            {
                var baseFolder = Environment.GetFolderPath(folder);
                if (string.IsNullOrEmpty(baseFolder)) continue;
                var candidate = Path.Combine(baseFolder, companyName, appName);
                if (TryCreate(candidate, "PathsSettings.ResolveAppDataPath.CreatePreferred")) return candidate;
            }

            if (!string.IsNullOrEmpty(commonBase))
            {
                var candidateWithUser = Path.Combine(commonBase, companyName, appName, Environment.UserName);
                if (TryCreate(candidateWithUser, "PathsSettings.ResolveAppDataPath.CreateCommon")) return candidateWithUser;
            }

            // Fallback to temp so the app can run with limited persistence
            var tempBase = Path.GetTempPath();
            // Creation errors here are only logged and the temp path is returned anyway. AppData
            // therefore always gets a value, even if this folder could not be created.
            var tempPath = Path.Combine(tempBase, companyName, appName);
            try
            {
                Directory.CreateDirectory(tempPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.LogToFile(ex, "PathsSettings.ResolveAppDataPath.CreateTemp");
            }
            catch (IOException ex)
            {
                CrashFileLogger.LogToFile(ex, "PathsSettings.ResolveAppDataPath.CreateTemp");
            }
            return tempPath;
        }
        /// <summary>
        /// This property and its sibling folder properties check the folder on every read, so a
        /// folder deleted while the app runs is created again on the next access. A creation error
        /// is logged and the path is still returned.
        /// </summary>
        public string AppDataHunspellDictionaries
        {
            get
            {
                string path = Path.Combine(AppData, "Dictionaries", "Hunspell");
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataHunspellDictionaries");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataHunspellDictionaries");
                }
                return path;
            }
        }
        public string AppDataUserDictionaries
        {
            get
            {
                string path = Path.Combine(AppData, "Dictionaries", "Users");
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataUserDictionaries");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataUserDictionaries");
                }
                return path;
            }
        }
        public string AppDataProfiles
        {
            get
            {
                string path = Path.Combine(AppData, "Profiles");
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataProfiles");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataProfiles");
                }
                return path;
            }
        }
        /// <summary>
        /// Reading this path runs the AppDataProfiles getter, which creates the Profiles folder
        /// when it is missing. The file itself is not created.
        /// </summary>
        public string AppDataDefaultProfile
        {
            get { return Path.Combine(AppDataProfiles, "default.vprofile"); }
        }
        public string AppDataRecentProfiles
        {
            get { return Path.Combine(AppDataProfiles, "recent.vlist"); }
        }
        public string AppDataProjects
        {
            get
            {
                string path = Path.Combine(AppData, "Projects");
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataProjects");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataProjects");
                }
                return path;
            }
        }
        /// <summary>
        /// Uses the same file name as AppDataRecentProfiles. The two stay apart because this one
        /// sits under Projects instead of Profiles.
        /// </summary>
        public string AppDataRecentProjects
        {
            get { return Path.Combine(AppDataProjects, "recent.vlist"); }
        }
        public string AppDataLanguages
        {
            get
            {
                string path = Path.Combine(AppData, "Languages");
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataLanguages");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataLanguages");
                }
                return path;
            }
        }
        public string AppDataRecentLanguages
        {
            get { return Path.Combine(AppDataLanguages, "recent.json"); }
        }
        /// <summary>
        /// Built from the process's current working directory instead of the AppData root, so the
        /// result follows any change of working directory. Nothing is created.
        /// </summary>
        public string LanguageToolTaggers
        {
            get
            {
                return _systemUtils.Path.Combine(Environment.CurrentDirectory, "Taggers");
            }
        }
        public string RulesFolder
        {
            get
            {
                return _systemUtils.Path.Combine(Environment.CurrentDirectory, "Rules");
            }
        }
        /// <summary>
        /// Unlike the other folder properties, this one goes through the injected system utilities
        /// for joining the path, checking existence and creating the folder. Both grid layout
        /// classes build their file paths from it.
        /// </summary>
        public string AppDataGridsLayouts
        {
            get
            {
                string path = _systemUtils.Path.Combine(AppData, "GridsLayouts");
                try
                {
                    if (!_systemUtils.Directory.Exists(path))
                    {
                        _systemUtils.Directory.Create(path);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataGridsLayouts");
                }
                catch (IOException ex)
                {
                    CrashFileLogger.LogToFile(ex, "PathsSettings.AppDataGridsLayouts");
                }
                return path;
            }
        }
    }
}
