/*
 * Holds one serializable setting, a list of alphabet character sets. The getter creates it as an
 * empty list on first read, so it is never null, even after data-contract deserialization skips
 * constructors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class AlphabetsCultureSpecificSettings
    {
        private AppSetting<List<AlphabetCharSet>> _alphabet;

        [DataMember]
        public AppSetting<List<AlphabetCharSet>> Alphabet { get => _alphabet ?? (_alphabet = new AppSetting<List<AlphabetCharSet>>(new List<AlphabetCharSet>())); set => _alphabet = value; }
    }
}
