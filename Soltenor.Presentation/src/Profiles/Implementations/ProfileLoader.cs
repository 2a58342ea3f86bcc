/*
 * Reads, repairs, upgrades, cleans and writes settings profiles as JSON through the injected
 * serialization service. Loading deserializes the bytes, upgrades older layouts, and restores one
 * flag from the raw text for versions below 3.2.2. If that fails, it rewrites known broken key
 * names in the text and tries once more. Both load and save trim and deduplicate the word and unit
 * lists first. Snapshot drops per-culture entries that serialize identically to that culture's
 * defaults, so that two snapshots can be compared byte for byte.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Licenses.Services;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.System;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;

namespace Soltenor.Presentation.Profiles.Implementations
{
    /// <summary>
    /// Exported through MEF under IProfileLoader, so consumers obtain it by importing that
    /// interface rather than constructing it.
    /// </summary>
    [Export(typeof(IProfileLoader))]
    class ProfileLoader : IProfileLoader
    {
        /// <summary>
        /// All collaborators come from the importing constructor and are never reassigned, so each
        /// instance keeps the same services for its whole life.
        /// </summary>
        readonly ILanguageService _languageService;
        readonly IFile _file;
        readonly IJsonSerializationService _serializationService;
        readonly IConfigSettings _settings;
        readonly ILicenseService _license;
        readonly ICultureSettingsService _cultureSettingsService;

        [ImportingConstructor]
        public ProfileLoader(IJsonSerializationService serializationService,ILanguageService languageService, IFile file, IConfigSettings settings, ILicenseService license, ICultureSettingsService cultureSettingsService)
        {
            _languageService = languageService;
            _file = file;
            _settings = settings;
            _serializationService = serializationService;
            _license = license;
            _cultureSettingsService = cultureSettingsService;
        }


        /// <summary>
        /// Loads an <see cref="ISettingsContainer"/> from a (profile) file given the path
        /// </summary>
        /// <param name="path">The path of the profile file to load</param> 
        public ISettingsContainer Load(string path)
        {
            var data = _file.ReadAllBytes(path);
            return Load(data);
        }

        /// <summary>
        /// Loads an <see cref="ISettingsContainer"/> from a (profile) byte array
        /// </summary>
        /// <param name="data">The byte array with the data to load from</param>  
        public ISettingsContainer Load(byte[] data)
        {
            // The load runs inside the scope returned by AppSettingEventSuppression.Suppress, and
            // that scope is disposed when the block exits, including when LoadCore throws
            // ProfileCorruptedException.
            using (AppSettingEventSuppression.Suppress())
            {
                return LoadCore(data);
            }
        }

        private ISettingsContainer LoadCore(byte[] data)
        {
            SettingsContainer settingContainer;
            try
            {
                settingContainer = _serializationService.Deserialized<SettingsContainer>(data);
                // Upgrade runs before the version check, so the legacy culture and measurement
                // conversions have already been applied when the flag below is patched.
                Upgrade(settingContainer);

                // For a profile saved as, say, "3.1.0", the raw JSON fragment
                // "AsInSourceSpacing":{"Value":true}, yields the word true, which becomes
                // AsInSource.Value. If there is no match the flag becomes false, and an
                // unparseable Version skips this step.
                if (System.Version.TryParse(settingContainer.Version, out var jsonVersion) && jsonVersion < new System.Version("3.2.2"))
                {
                    var regex = new Regex("(?<=\\\"AsInSourceSpacing\\\":{\\\"Value\\\":)\\w+(?=},)");
                    var res = regex.Match(Encoding.UTF8.GetString(data));
                    // A matched word that is neither true nor false makes bool.Parse throw, which
                    // sends control into the recovery branch below.
                    settingContainer.Formal.Punctuations.AsInSource.Value = res.Success && bool.Parse(res.Value);
                }
            }
            catch (Exception exception)
            {
                CrashFileLogger.LogToFile(exception, "ProfileLoader.Load: corrupted profile, attempting recovery");

                try
                {
                    var content = Encoding.UTF8.GetString(data);
                    // Recovery deserializes the rewritten text once and runs Upgrade again, but it
                    // does not repeat the 3.2.2 flag step.
                    var correctedData = CorrectCorruptedProfile(content);

                    settingContainer = _serializationService.Deserialized<SettingsContainer>(correctedData);

                    Upgrade(settingContainer);
                }
                catch (Exception uncorrectedException)
                {
                    CrashFileLogger.Log(uncorrectedException, "ProfileLoader.Load: recovery failed, using default settings");

                    // Both the original and the recovery exception are carried in the thrown
                    // exception, so callers can tell that every attempt failed.
                    throw new ProfileCorruptedException(exception, uncorrectedException);
                }
            }

            // Runs for both the normal and the recovered path, so every container returned by Load
            // has already had its lists cleaned.
            CleanupLists(settingContainer);

            return settingContainer;
        }

        /// <summary>
        /// Saves an <see cref="ISettingsContainer"/> to a (profile) file with the specified name
        /// </summary>
        /// <param name="settingsContainer">The <see cref="ISettingsContainer"/> to save</param> 
        /// <param name="path">The path of the profile file to save to</param>
        public void Save(ISettingsContainer settingsContainer, string path)
        {
            using (AppSettingEventSuppression.Suppress())
            {
                // Version is stamped with the installed version and the lists are cleaned on the
                // caller's own container, so the container is changed even though only a file is
                // written.
                settingsContainer.Version = _settings.Notification.InstalledVersion;
                CleanupLists(settingsContainer);
                _serializationService.Serialized<ISettingsContainer>(settingsContainer, path);
            }
        }

        /// <summary>
        /// Serializes an <see cref="ISettingsContainer"/> to a byte array without writing it to disk.
        /// </summary>
        /// <param name="settingsContainer">The <see cref="ISettingsContainer"/> to save</param> 
        public byte[] Save(ISettingsContainer settingsContainer)
        {
            using (AppSettingEventSuppression.Suppress())
            {
                // Same steps as the file overload, but the serializer returns the bytes instead of
                // writing to a path.
                settingsContainer.Version = _settings.Notification.InstalledVersion;
                CleanupLists(settingsContainer);
                return _serializationService.Serialized<ISettingsContainer>(settingsContainer);
            }
        }

        /// <summary>
        /// Captures an in-memory snapshot of the settings, normalized for change detection:
        /// default-culture entries in <see cref="SettingsContainer.CultureSettingsByCode"/>
        /// (i.e. those whose serialized form is byte-equal to the fresh default for that
        /// culture) are dropped.
        /// </summary>
        public byte[] Snapshot(ISettingsContainer settingsContainer)
        {
            using (AppSettingEventSuppression.Suppress())
            {
                var normalized = NormalizeForChangeDetection(settingsContainer);
                return _serializationService.Serialized<SettingsContainer>(normalized);
            }
        }

        private SettingsContainer NormalizeForChangeDetection(ISettingsContainer settingsContainer)
        {
            // Only the concrete SettingsContainer can be normalized, and any other implementation
            // yields null here.
            if (!(settingsContainer is SettingsContainer real)) return null;

            // A new dictionary is built, so the caller's CultureSettingsByCode keeps its
            // default-culture entries.
            var normalizedCultureDict = new Dictionary<string, CultureSpecificSettings>();
            foreach (var kvp in real.CultureSettingsByCode)
            {
                if (IsDefaultCulture(kvp.Key, kvp.Value)) continue;
                normalizedCultureDict.Add(kvp.Key, kvp.Value);
            }

            // Only CultureSettingsByCode differs from the original, and every other member is
            // assigned straight from it, so the snapshot differs only in the culture entries.
            return new SettingsContainer
            {
                Version = real.Version,
                Formal = real.Formal,
                Spelling = real.Spelling,
                Inconsistency = real.Inconsistency,
                Terminology = real.Terminology,
                Protection = real.Protection,
                Custom = real.Custom,
                CustomIgnore = real.CustomIgnore,
                TQA = real.TQA,
                CultureSettings = real.CultureSettings,
                CultureSettingsByCode = normalizedCultureDict,
            };
        }

        private bool IsDefaultCulture(string code, CultureSpecificSettings settings)
        {
            try
            {
                var language = _languageService.Get(code, true);
                // A code that does not resolve to a language, or has no defaults, is treated as
                // non-default, so its entry stays in the snapshot.
                if (language == null || language.Id == Language.Unresolved.Id) return false;
                var defaults = _cultureSettingsService.Get(language, true);
                if (defaults == null) return false;

                var thisBytes = _serializationService.Serialized<CultureSpecificSettings>(settings);
                var defaultBytes = _serializationService.Serialized<CultureSpecificSettings>(defaults);
                // The cheap length test runs first, and SequenceEqual then compares the serialized
                // bytes one by one.
                return thisBytes.Length == defaultBytes.Length && thisBytes.AsSpan().SequenceEqual(defaultBytes.AsSpan());
            }
            catch (Exception ex)
            {
                CrashFileLogger.LogToFile(ex, "ProfileLoader.IsDefaultCulture");
                // Any failure while looking up or serializing is logged, and the entry is kept
                // rather than dropped.
                return false;
            }
        }

        /// <summary>
        /// Removes empty strings and whitespace-only entries from lists
        /// </summary>
        private static void CleanupLists(ISettingsContainer container)
        {
            // UntranslatablesList
            var untranslatablesSetting = container.Formal.Untranslatables.UntranslatablesList;
            // Example: [" a", "a", "", null, "b "] becomes ["a", "b"]. Entries are trimmed first,
            // so duplicates that differ only in outer spaces merge, while Distinct still tells "A"
            // from "a". Only this list logs a change in its count.
            if (untranslatablesSetting.Value != null)
            {
                var originalCount = untranslatablesSetting.Value.Count;
                untranslatablesSetting.Value = untranslatablesSetting.Value
                    .Select(s => s?.Trim())
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Distinct()
                    .ToList();
                var newCount = untranslatablesSetting.Value.Count;
                if (originalCount != newCount)
                {
                    CrashFileLogger.LogInfo($"CleanupLists: Untranslatables {originalCount} -> {newCount}");
                }
            }

            // BlacklistedWords
            var blacklistSetting = container.Formal.Blacklist.BlacklistedWords;
            if (blacklistSetting.Value != null)
            {
                blacklistSetting.Value = blacklistSetting.Value
                    .Select(s => s?.Trim())
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Distinct()
                    .ToList();
            }

            // Measurement units — remove units without description and values
            var unitsSetting = container.Formal.Measurements.UnitsList;
            if (unitsSetting.Value != null)
            {
                // A unit is kept if it has a description or at least one non-blank value.
                // Blank-description units are grouped by their own reference, so each is kept.
                // Units with the same description keep only the first. Descriptions are compared
                // untrimmed, so "kg" and "kg " stay separate.
                unitsSetting.Value = unitsSetting.Value
                    .Where(u => !string.IsNullOrWhiteSpace(u.Description)
                      || (u.DefaultValue != null && u.DefaultValue.Any(v => !string.IsNullOrWhiteSpace(v))))
                    .GroupBy(u => string.IsNullOrWhiteSpace(u.Description) ? (object)u : u.Description)
                    .Select(g => g.First())
                    .ToList();

                foreach (var unit in unitsSetting.Value)
                {
                    if (unit.DefaultValue != null)
                    {
                        // Values are trimmed only after the filter above, so a unit whose values
                        // are all whitespace has already been removed by then.
                        unit.DefaultValue = unit.DefaultValue
                            .Select(v => v?.Trim())
                            .Where(v => !string.IsNullOrWhiteSpace(v))
                            .Distinct()
                            .ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Upgrade old load containers
        /// </summary>
        /// <param name="container">The <see cref="ISettingsContainer"/> to load from</param> 
        private void Upgrade(ISettingsContainer container)
        {
            #region CultureSettingsByCode
            // Only profiles that have no code-keyed entries are converted from the older
            // LCID-keyed CultureSettings, and an existing CultureSettingsByCode is left as it is.
            if (container.CultureSettingsByCode.Count == 0)
            {
                // Each LCID becomes a CultureInfo, with invariant on failure. Entries are ordered
                // by upper-cased culture name and mapped to a language by that name, and
                // unresolved languages are dropped. When two LCIDs map to one code, DistinctBy
                // keeps the first in that order.
                container.CultureSettingsByCode = container.CultureSettings
                    .Select(pair => new { pair, culture = GetCulture(pair.Key) })
                    .OrderBy(a => a.culture.Name.ToUpper())
                    .Select(a => new { a, language = _languageService.Get(a.culture.Name, true) })
                    .Where(a => a.language.Id != Language.Unresolved.Id)
                    .Select(a => new { a.language.Code, a.a.pair.Value })
                    .DistinctBy(x => x.Code).ToDictionary(x => x.Code, x => x.Value);
                // Clearing the legacy map means a later load finds CultureSettingsByCode filled
                // and skips this conversion.
                container.CultureSettings.Clear();
            }
            #endregion

            // Convert TargetLanguageIds for custom checks from ids to codes.
            var availableLanguages = _license.GetInfo().Restrictions.AvailableLanguages;
            foreach (var customEntry in container.Custom.Entries.Value)
            {
                if (customEntry.TargetLanguageIds.Value != null)
                {
                    // A list holding one empty string and an empty list both mean no language was
                    // chosen, and both are widened to every language the license makes available.
                    var noLanguage = customEntry.TargetLanguageIds.Value.Count == 1 &&
                        (string)customEntry.TargetLanguageIds.Value[0] == string.Empty;
                    var empty = customEntry.TargetLanguageIds.Value.Count == 0;

                    if (noLanguage || empty)
                    {
                        // Rule applies to all languages available.
                        customEntry.TargetLanguageIds.Value = availableLanguages.Select(x => (object)x.Code).ToList();
                    }
                    else
                    {
                        // Attempt to retrieve or match as a language code first.
                        var first = customEntry.TargetLanguageIds.Value.FirstOrDefault() as string;
                        if (!string.IsNullOrEmpty(first))
                        {
                            var lang = _languageService.Get(first, true);
                            if (lang != null && lang.Id != Language.Unresolved.Id)
                            {
                                // If the first element resolves as a language code, the list is
                                // taken to hold codes already and the entry is left unchanged, and
                                // the loop goes on with the next entry.
                                continue; // Already codes.
                            }
                        }

                        // Match languages from Ids.
                        customEntry.TargetLanguageIds.Value = availableLanguages
                            .Where(l => customEntry.TargetLanguageIds.Value.Contains(l.LocalizedName))
                            .Select(x => (object)x.Code).Distinct().ToList();
                    }
                }
            }

            // Transform measurement values back to list.
            foreach (var unit in container.Formal.Measurements.UnitsList.Value)
            {
                if (unit.DefaultValue == null || unit.DefaultValue.Count == 0)
                {
                    // An empty or missing list gets the single legacy DefaultValueOld. If that
                    // value is null or blank, CleanupLists removes it again after loading.
                    unit.DefaultValue = new List<string>() { unit.DefaultValueOld };
                }
            }

            // Same for cultures.
            foreach (var pair in container.CultureSettingsByCode)
            {
                foreach (var unit in pair.Value.Measurements.LocalizedMeasurementUnits.Value)
                {
                    // Transform measurement values back to list.
                    if (unit.Value == null || unit.Value.Count == 0)
                    {
                        // Localized units get the same conversion from ValueOld, but CleanupLists
                        // never visits these lists, so a null ValueOld stays in the list.
                        unit.Value = new List<string>() { unit.ValueOld };
                    }
                }
            }
        }

        private CultureInfo GetCulture(int lcid)
        {
            CultureInfo info = null;
            // Any LCID that CultureInfo rejects is swallowed, and the invariant culture is used in
            // its place.
            try { info = CultureInfo.GetCultureInfo(lcid); } catch { }
            return info ?? System.Globalization.CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Tries to correct a corrupted profile JSON string by finding nonsensical strings.
        /// </summary>
        private static byte[] CorrectCorruptedProfile(string corruptedData)
        {
            var content = corruptedData;

            // Correct corrupted LocalizedMeasurementUnits (Value instead of ValueOld)
            var localizedPattern = new Regex("\"LocalizedMeasurementUnits\":\\s?\\{[\\s\\S]*?\\][\\s\\S]*?\\}");
            // The lookbehind skips keys already named ValueOld, and the trailing quote limits the
            // rename to keys whose value is a string, so array-valued Value keys keep their name.
            var valuePattern = new Regex("(?<!Old)Value\":\\s?\"");
            // Each block runs from "LocalizedMeasurementUnits" lazily to the first ] and the next
            // }. Inside it, "Value": "5" becomes "ValueOld":"5", and string.Replace then swaps
            // every identical block in the whole text.
            foreach (var match in localizedPattern.Matches(content).Cast<Match>())
            {
                var corrected = valuePattern.Replace(match.Value, "ValueOld\":\"");
                content = content.Replace(match.Value, corrected);
            }

            // Correct corrupted UnitsList (DefaultValue instead of DefaultValueOld)
            var unitsPattern = new Regex("\"UnitsList\":\\s?\\{[\\s\\S]*?\\][\\s\\S]*?\\}");
            // The same rename is applied to UnitsList blocks, turning a string-valued DefaultValue
            // into DefaultValueOld, so Upgrade can rebuild the list from it.
            var defaultValuePattern = new Regex("(?<!Old)DefaultValue\":\\s?\"");
            foreach (var match in unitsPattern.Matches(content).Cast<Match>())
            {
                var corrected = defaultValuePattern.Replace(match.Value, "DefaultValueOld\":\"");
                content = content.Replace(match.Value, corrected);
            }

            // The repaired text is encoded as UTF-8, the same encoding LoadCore used to decode it.
            return Encoding.UTF8.GetBytes(content);
        }
    }
}
