/*
 * Holds the whole application configuration: a version string, one settings object per check area,
 * and culture-specific settings kept in two dictionaries, one keyed by int and one by string code.
 * Culture lookups go through GetCultureSettings. An ICultureSettingsService is handed to the
 * container through SetCultureSpecificService, and how GetCultureSettings uses it is left to the
 * implementation.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.AppSettings.SpecificSettings.Spelling;
using Soltenor.Utilities.Languages;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.AppSettings.SpecificSettings.CustomIgnores;
using Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies;
using Soltenor.Core.AppSettings.SpecificSettings.Protections;
using Soltenor.Core.AppSettings.SpecificSettings.TQA;
using Soltenor.Core.AppSettings.SpecificSettings.Terminologies;

namespace Soltenor.Core.AppSettings.Interfaces
{
  public interface ISettingsContainer
  {
    /// <summary>
    /// The int-keyed map is marked Obsolete, so any use of it draws a warning;
    /// CultureSettingsByCode holds the same value type keyed by string.
    /// </summary>
    [Obsolete("Just for backward compatibility")]
    Dictionary<int, CultureSpecificSettings> CultureSettings { get; set; }
    Dictionary<string, CultureSpecificSettings> CultureSettingsByCode { get; set; }
    string Version { get; set; }
    FormalSettings Formal { get; set; }
    SpellingSettings Spelling { get; set; }
    InconsistencySettings Inconsistency { get; set; }
    TerminologySettings Terminology { get; set; }
    ProtectionSettings Protection { get; set; }
    CustomSettings Custom { get; set; }
    CustomIgnoreSettings CustomIgnore { get; set; }
    TQASettings TQA { get; set; }
    CultureSpecificSettings GetCultureSettings(Language language);
    void SetCultureSpecificService(ICultureSettingsService cultureSettingsService);
  }
}
