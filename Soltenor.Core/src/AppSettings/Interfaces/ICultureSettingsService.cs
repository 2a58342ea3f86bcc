/*
 * Returns the culture-specific settings for a language and lists the available languages;
 * returnParentIfNotExist defaults to true.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.AppSettings.Interfaces
{
  public interface ICultureSettingsService
  {
    CultureSpecificSettings Get(Language language, bool returnParentIfNotExist = true);
    IEnumerable<Language> GetAvailableLanguages();
  }
}
