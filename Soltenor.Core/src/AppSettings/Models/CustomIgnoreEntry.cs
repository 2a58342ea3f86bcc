/*
 * Serializable ignore entry that belongs to a rule through RuleId and holds a name, a position, a
 * search mode and separate source and target check settings. Each member sits in a backing field
 * that stays null until read or set. The getter then stores a default on first read, so callers
 * never see null even when a deserialized file lacks that member.
 */
using System;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Enums;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class CustomIgnoreEntry
    {
        private AppSetting<Guid> _id;
        private AppSetting<Guid> _ruleId;
        private AppSetting<string> _entryName;
        private AppSetting<CustomIgnorePosition> _position;
        private CheckEntrySettings _sourceEntrySettings;
        private CheckEntrySettings _targetEntrySettings;
        private AppSetting<SearchMode> _checkType;

        /// <summary>
        /// Only RuleId is set here; every other member gets its default lazily on first read.
        /// </summary>
        public CustomIgnoreEntry(Guid ruleId)
        {
            RuleId = new AppSetting<Guid>(ruleId);
        }

        [DataMember]
        public AppSetting<Guid> Id
        {
            // An entry with no stored Id receives a new random Guid the first time Id is read, and
            // keeps it from then on.
            get { return _id ?? (_id = new AppSetting<Guid>(Guid.NewGuid())); }
            // Assigning null does not clear the value for good: the next read stores a new default
            // in the field.
            set { _id = value; }
        }

        [DataMember]
        public AppSetting<Guid> RuleId
        {
            // Falls back to Guid.Empty when the field is null, for example after null is assigned.
            get { return _ruleId ?? (_ruleId = new AppSetting<Guid>(Guid.Empty)); }
            set { _ruleId = value; }
        }

        [DataMember]
        public AppSetting<string> EntryName
        {
            get { return _entryName ?? (_entryName = new AppSetting<string>(string.Empty)); }
            set { _entryName = value; }
        }

        [DataMember]
        public AppSetting<CustomIgnorePosition> Position
        {
            // Default position is InsideHighlighting.
            get { return _position ?? (_position = new AppSetting<CustomIgnorePosition>(CustomIgnorePosition.InsideHighlighting)); }
            set { _position = value; }
        }

        [DataMember]
        public CheckEntrySettings SourceEntrySettings
        {
            // Source and target each get their own CheckEntrySettings instance, so changing one
            // never affects the other.
            get { return _sourceEntrySettings ?? (_sourceEntrySettings = new CheckEntrySettings()); }
            set { _sourceEntrySettings = value; }
        }

        [DataMember]
        public CheckEntrySettings TargetEntrySettings
        {
            get { return _targetEntrySettings ?? (_targetEntrySettings = new CheckEntrySettings()); }
            set { _targetEntrySettings = value; }
        }

        [DataMember]
        public AppSetting<SearchMode> CheckType
        {
            // Default search mode covers both source and target.
            get { return _checkType ?? (_checkType = new AppSetting<SearchMode>(SearchMode.SourceAndTarget)); }
            set { _checkType = value; }
        }
    }
}
