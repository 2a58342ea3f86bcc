/*
 * Holds the serializable application settings as one data contract, and each settings group is
 * created on first read so that a container missing a group still returns an object.
 * Culture-specific settings are cached per language code, and the first request for a code fills
 * the cache from the culture settings service. For any code not yet cached, that service must be
 * set first through ISettingsContainer.SetCultureSpecificService. The integer-keyed
 * CultureSettings dictionary is kept only as a data member for older stored data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.AppSettings.SpecificSettings.CustomIgnores;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies;
using Soltenor.Core.AppSettings.SpecificSettings.Protections;
using Soltenor.Core.AppSettings.SpecificSettings.Spelling;
using Soltenor.Core.AppSettings.SpecificSettings.TQA;
using Soltenor.Core.AppSettings.SpecificSettings.Terminologies;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.AppSettings.Implementations
{
    [DataContract, KnownType(typeof(SettingsContainer))]
    public class SettingsContainer : ISettingsContainer
    {
        private ICultureSettingsService _cultureSettingsService;
        private CustomSettings _custom;
        private FormalSettings _formal;
        private SpellingSettings _spelling;
        private InconsistencySettings _inconsistency;
        private TerminologySettings _terminology;
        private ProtectionSettings _protection;
        private CustomIgnoreSettings _customIgnore;
        private TQASettings _tqa;
        private Dictionary<int, CultureSpecificSettings> _cultureSettings;
        private Dictionary<string, CultureSpecificSettings> _cultureSettingsByCode;
        private object _lockObject;

        /// <summary>
        /// Created on first use rather than in a constructor or initializer, because data-contract
        /// deserialization may skip both and leave the field null.
        /// </summary>
        private object LockObject => _lockObject ?? (_lockObject = new object());

        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public FormalSettings Formal { get => _formal ?? (_formal = new FormalSettings()); set => _formal = value; }
        [DataMember]
        public SpellingSettings Spelling { get => _spelling ?? (_spelling = new SpellingSettings()); set => _spelling = value; }
        [DataMember]
        public InconsistencySettings Inconsistency { get => _inconsistency ?? (_inconsistency = new InconsistencySettings()); set => _inconsistency = value; }
        [DataMember]
        public TerminologySettings Terminology { get => _terminology ?? (_terminology = new TerminologySettings()); set => _terminology = value; }
        [DataMember]
        public ProtectionSettings Protection { get => _protection ?? (_protection = new ProtectionSettings()); set => _protection = value; }
        [DataMember]
        public CustomSettings Custom { get => _custom ?? (_custom = new CustomSettings()); set => _custom = value; }
        [DataMember]
        public CustomIgnoreSettings CustomIgnore { get => _customIgnore ?? (_customIgnore = new CustomIgnoreSettings()); set => _customIgnore = value; }
        [DataMember]
        public TQASettings TQA { get => _tqa ?? (_tqa = new TQASettings()); set => _tqa = value; }

        [DataMember]
        [Obsolete("Backward compatibility with old version. Use CultureSettingsByCode property.")]
        public Dictionary<int, CultureSpecificSettings> CultureSettings
        {
            get => _cultureSettings ?? (_cultureSettings = new Dictionary<int, CultureSpecificSettings>());
            set => _cultureSettings = value;
        }

        [DataMember]
        public Dictionary<string, CultureSpecificSettings> CultureSettingsByCode
        {
            get => _cultureSettingsByCode ?? (_cultureSettingsByCode = new Dictionary<string, CultureSpecificSettings>());
            set => _cultureSettingsByCode = value;
        }

        /// <summary>
        /// Under the lock, a missing code is added using the service's clone, which may be the
        /// parent-language fallback, or empty settings when the service returns null. Later calls
        /// for the same code return that same cached instance, so changes made to it stay in the
        /// container.
        /// </summary>
        public CultureSpecificSettings GetCultureSettings(Language language)
        {
            lock (LockObject)
            {
                if (!CultureSettingsByCode.ContainsKey(language.Code))
                {
                    var settings = _cultureSettingsService.Get(language) ?? new CultureSpecificSettings();
                    CultureSettingsByCode.Add(language.Code, settings);
                }
            }

            // Read outside the lock, because the block above has already ensured the entry exists.
            return CultureSettingsByCode[language.Code];
        }

        /// <summary>
        /// This is an explicit interface implementation, so the service can be set only through an
        /// ISettingsContainer reference. The field has no DataMember attribute, so it is not
        /// serialized.
        /// </summary>
        void ISettingsContainer.SetCultureSpecificService(ICultureSettingsService cultureSettingsService)
        {
            _cultureSettingsService = cultureSettingsService;
        }
    }
}
