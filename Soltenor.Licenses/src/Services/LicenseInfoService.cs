/*
 * Turns the protector's raw license text into a LicenseInfo. It splits the text into fields and
 * falls back to unregistered defaults when too few fields arrive. Language parsing is deferred
 * into lazy lists, so a malformed language field only fails when restrictions are read.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Licenses.SDK;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.Storages;

namespace Soltenor.Licenses.Services
{
    [Export(typeof(ILicenseInfoService))]
    internal partial class LicenseInfoService : ILicenseInfoService
    {
        private readonly ILanguageService _languageService;
        private readonly IWinlicenseSdk _winlicenseSdk;
        private readonly IKeyStorage _keyStorage;
        private readonly IJsonSerializationService _serializationService;

        [ImportingConstructor]
        public LicenseInfoService(ILanguageService languageService, IWinlicenseSdk winlicenseSdk, IKeyStorage keyStorage, IJsonSerializationService serializationService)
        {
            _languageService = languageService;
            _winlicenseSdk = winlicenseSdk;
            _keyStorage = keyStorage;
            _serializationService = serializationService;
        }

        /// <summary>
        /// The protector returns user and company on a line each, then granted languages, floating
        /// flag and an optional completeness flag, comma-separated.
        /// </summary>
        public ILicenseInfo GetInfo()
        {
            var lines = _winlicenseSdk.GetInfo().Split('\n');
            // The first two lines stay whole and the rest split on commas; e.g.
            // "u\nc,d\n[1;2],true" gives "u", "c,d", "[1;2]" and "true".
            var data = lines.Take(2).Concat(lines.Skip(2).SelectMany(s => s.Split(','))).Select(s => s.Trim()).ToArray();
            // Fewer than four fields means no usable info, and the empty user and company then
            // make IsRegistered false.
            data = data.Length >= 4 ? data : new[] { string.Empty, string.Empty, "[]", "false", "false" };

            // The fifth field is optional and defaults to false; Convert.ToBoolean throws on any
            // text other than true or false. The available list parses the granted field again
            // rather than reusing the granted lazy list.
            return new LicenseInfo(data[0], data[1], _keyStorage.GetKey(), new Lazy<System.Collections.Generic.List<Language>>(() => GetGrantedLanguages(data[2])), new Lazy<System.Collections.Generic.List<Language>>(() => GetAvailableLanguages(GetGrantedLanguages(data[2]))), Convert.ToBoolean(data[3]), data.Length >= 5 && Convert.ToBoolean(data[4]));
        }

        private System.Collections.Generic.List<Language> GetGrantedLanguages(string languages)
        {
            // Semicolons become commas so "[1;2]" parses as a JSON int array; ids that resolve to
            // Unresolved are dropped and duplicates are removed.
            return _serializationService.DeserializedString<int[]>(languages.Replace(";", ",")).Select(x => _languageService.Get(x, true)).Where(x => !x.Equals(Language.Unresolved)).Distinct().ToList();
        }
    }
}
