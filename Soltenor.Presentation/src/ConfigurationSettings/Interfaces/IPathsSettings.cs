/*
 * Read-only storage locations for terminology, application data, dictionaries, profiles, projects,
 * languages, taggers, rules and grid layouts, plus a writable per-dialog directory map.
 */
using System.Collections.Generic;
using Soltenor.Presentation.Domain;

namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface IPathsSettings
    {
        string TerminologyStorageDefaultPath { get; }

        /// <summary>
        /// The only writable member: maps each DialogType to a directory string, and assigning it
        /// replaces the whole dictionary.
        /// </summary>
        Dictionary<DialogType, string> DialogDirectories { get; set; }

        string AppData { get; }

        string AppDataHunspellDictionaries { get; }

        string AppDataUserDictionaries { get; }

        string AppDataProfiles { get; }

        string AppDataDefaultProfile { get; }

        string AppDataRecentProfiles { get; }

        string AppDataProjects { get; }

        string AppDataRecentProjects { get; }

        string AppDataLanguages { get; }

        string AppDataRecentLanguages { get; }

        string LanguageToolTaggers { get; }

        string RulesFolder { get; }

        string AppDataGridsLayouts { get; }
    }
}
