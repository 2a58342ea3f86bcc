/*
 * A serialisable user-defined check whose members are created with defaults on first read, so no
 * getter returns null, even when deserialisation skipped a member. A new entry gets a fresh random
 * Id and an empty name and group. IsValidEntry decides whether the entry can run by testing its
 * source and target search settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.Custom
{
    /// <summary>
    /// One user-defined check: what to search in source and target, how the two sides combine, and
    /// for which target languages (language codes).
    /// </summary>
    [DataContract]
    public class CustomCheckEntry : BaseCompositeSettings
    {
        private AppSetting<Guid> _id;
        private AppSetting<string> _name;
        private AppSetting<bool> _isActive;
        private AppSetting<SearchMode> _checkType;
        private CheckEntrySettings _sourceSettings;
        private CheckEntrySettings _targetSettings;
        private AppSetting<List<object>> _targetLanguageIds;
        private AppSetting<string> _group;

        [DataMember]
        public AppSetting<Guid> Id { get => _id ?? (_id = new AppSetting<Guid>(Guid.NewGuid())); set => _id = value; }

        [DataMember]
        public AppSetting<string> Name { get => _name ?? (_name = new AppSetting<string>(string.Empty)); set => _name = value; }

        [DataMember]
        public AppSetting<bool> IsActive { get => _isActive ?? (_isActive = new AppSetting<bool>()); set => _isActive = value; }

        [DataMember]
        public AppSetting<SearchMode> CheckType { get => _checkType ?? (_checkType = new AppSetting<SearchMode>()); set => _checkType = value; }

        [DataMember]
        public CheckEntrySettings SourceSettings { get => _sourceSettings ?? (_sourceSettings = new CheckEntrySettings()); set => _sourceSettings = value; }

        [DataMember]
        public CheckEntrySettings TargetSettings { get => _targetSettings ?? (_targetSettings = new CheckEntrySettings()); set => _targetSettings = value; }

        /// <summary>
        /// Adding to the held list does not raise PropertyChanged, since AppSetting only notifies
        /// when Value itself is replaced.
        /// </summary>
        [DataMember]
        public AppSetting<List<object>> TargetLanguageIds { get => _targetLanguageIds ?? (_targetLanguageIds = new AppSetting<List<object>>(new List<object>())); set => _targetLanguageIds = value; }

        [DataMember]
        public AppSetting<string> Group { get => _group ?? (_group = new AppSetting<string>(string.Empty)); set => _group = value; }

        /// <summary>
        /// An entry can run when a side has a search text and each regular expression given parses.
        /// </summary>
        public bool IsValidEntry()
        {
            // Both sides empty means there is nothing to search; for example, source "" and target
            // null fail here.
            if (string.IsNullOrEmpty(SourceSettings.Expression.Value) && string.IsNullOrEmpty(TargetSettings.Expression.Value))
            {
                return false;
            }
            try
            {
                foreach (var settings in new[] { SourceSettings, TargetSettings })
                {
                    // Only sides without power syntax are built as regular expressions; GetRegex
                    // is called just so a bad pattern throws.
                    if (!settings.PowerSyntax.Value)
                    {
                        Checking.Services.Searchers.SearcherFactory.GetRegex(settings);
                    }
                }
                return true;
            }
            catch (ArgumentException)
            {
                // Only ArgumentException from building a pattern marks the entry invalid; any
                // other exception type is not caught here.
                return false;
            }
        }
    }
}
