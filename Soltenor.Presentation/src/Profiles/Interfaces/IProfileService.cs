/*
 * Manages the active profile: loading from a path or bytes, saving to bytes, import and export,
 * default handling, recent-profile upkeep, and tracking modifications against a baseline that
 * ResetBaseline re-sets.
 */
using System.Collections.Generic;

namespace Soltenor.Presentation.Profiles.Interfaces
{
    public interface IProfileService
    {
        void Load(string path, bool setProjectChanged = false, bool throwOnCorruption = false);

        void Load(byte[] data);

        byte[] Save();

        bool IsProfileModified { get; }

        void ResetBaseline();

        void SetAsDefault();

        IEnumerable<Profile> GetRecentProfiles();

        void Import(string path);

        void Export(string path);

        void Clear();

        void LoadDefault();

        void RemoveInvalidProfileFromRecentList(string profilePath);
    }
}
