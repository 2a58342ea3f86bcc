/*
 * Holds one license as the info service parsed it: names and key as given, plus language
 * restrictions built from lazy lists so that no language lookup runs until a restriction is read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Soltenor.Utilities.Languages;

namespace Soltenor.Licenses
{
    [DebuggerDisplay("{Owner}")]
    internal sealed class LicenseInfo : ILicenseInfo
    {
        public string Key { get; private set; }
        public string User { get; private set; }
        public string Company { get; private set; }
        /// <summary>
        /// Example: User "u" with Company "c" gives "u, c"; with an empty Company it gives "u".
        /// </summary>
        public string Owner => User + (!string.IsNullOrEmpty(Company) ? ", " + Company : string.Empty);
        public LicenseRestriction Restrictions { get; private set; }

        public LicenseInfo(string user, string company, string key, Lazy<List<Language>> grantedLanguages, Lazy<List<Language>> availableLanguages, bool isFloating, bool checkLanguagesCompleteness)
        {
            User = user;
            Company = company;
            Key = key;

            Restrictions = new LicenseRestriction(grantedLanguages, availableLanguages, isFloating, checkLanguagesCompleteness);
        }
        /// <summary>
        /// Both key and user must be present; the empty user from the info service's fallback data
        /// makes this false.
        /// </summary>
        public bool IsRegistered => !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(User);
    }
}
