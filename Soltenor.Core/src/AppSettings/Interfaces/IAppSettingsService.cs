/*
 * Contract for loading a settings container, exposing the loaded settings, and listing the
 * available languages.
 */
using System.Collections.Generic;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.AppSettings.Interfaces
{
  public interface IAppSettingsService
  {
    void Load(ISettingsContainer settingsContainer);
    IEnumerable<Language> GetAvailableLanguages();
    ISettingsContainer Settings { get; }
  }
}
