using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Languages;

namespace Soltenor.Licenses.Services
{
    internal partial class LicenseInfoService
    {
        /// <summary>
        /// An empty granted list (LSP licence) makes every language available; otherwise each granted
        /// language brings its sub-languages, e.g. "de" brings "de-AT".
        /// </summary>
        private List<Language> GetAvailableLanguages(List<Language> grantedLanguages)
        {
            if (grantedLanguages.Count == 0)
            {
                return _languageService.GetAll(false).ToList();
            }

            var result = new List<Language>();
            var pending = new Queue<Language>(grantedLanguages);
            while (pending.Count > 0)
            {
                var language = pending.Dequeue();
                if (result.Contains(language)) continue;
                result.Add(language);
                foreach (var child in _languageService.GetChildren(language)) pending.Enqueue(child);
            }

            return result;
        }
    }
}
