/*
 * Serialisable switches for the tag checks, each created as false on first read. IsActivated ORs
 * five of the six switches and leaves IgnoreTagId out.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    /// <summary>
    /// Tag checks. IgnoreTagId only adjusts the tag comparison and does not activate the group.
    /// </summary>
    [DataContract]
    public class TagSettings : BaseSettings
    {
        /// <summary>
        /// The getters fill these fields on first read, so a profile that lacks a member still
        /// yields false for it.
        /// </summary>
        private AppSetting<bool> _entities;
        private AppSetting<bool> _inconsistentTagsInSourceAndTarget;
        private AppSetting<bool> _ignoreTagId;
        private AppSetting<bool> _inconsistentTagsSpacesInSourceAndTarget;
        private AppSetting<bool> _tagsOrder;
        private AppSetting<bool> _tagSpacing;


        /// <summary>
        /// Example: IgnoreTagId true with every other switch false gives false, so the tag part
        /// stays inactive; turning on TagsOrder alone gives true.
        /// </summary>
        public override bool IsActivated => Entities.Value || InconsistentTagsInSourceAndTarget.Value || InconsistentTagsSpacesInSourceAndTarget.Value || TagsOrder.Value || TagSpacing.Value;

        [DataMember]
        public AppSetting<bool> Entities { get => _entities ?? (_entities = new AppSetting<bool>()); set => _entities = value; }

        [DataMember]
        public AppSetting<bool> InconsistentTagsInSourceAndTarget { get => _inconsistentTagsInSourceAndTarget ?? (_inconsistentTagsInSourceAndTarget = new AppSetting<bool>()); set => _inconsistentTagsInSourceAndTarget = value; }

        /// <summary>
        /// A stored profile with only this flag on is treated as having tag checks switched off.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IgnoreTagId { get => _ignoreTagId ?? (_ignoreTagId = new AppSetting<bool>()); set => _ignoreTagId = value; }

        [DataMember]
        public AppSetting<bool> InconsistentTagsSpacesInSourceAndTarget { get => _inconsistentTagsSpacesInSourceAndTarget ?? (_inconsistentTagsSpacesInSourceAndTarget = new AppSetting<bool>()); set => _inconsistentTagsSpacesInSourceAndTarget = value; }

        [DataMember]
        public AppSetting<bool> TagsOrder { get => _tagsOrder ?? (_tagsOrder = new AppSetting<bool>()); set => _tagsOrder = value; }

        [DataMember]
        public AppSetting<bool> TagSpacing { get => _tagSpacing ?? (_tagSpacing = new AppSetting<bool>()); set => _tagSpacing = value; }
    }
}
