/*
 * Profile history keyed by file path: list the profiles, add a path, or remove one.
 */
using System.Collections.Generic;

namespace Soltenor.Presentation.Profiles.Interfaces
{
    public interface IProfileHistoryService
    {
        IEnumerable<Profile> GetProfilesHistory();

        void AddProfileToHistory(string path);

        void RemoveProfileFromHistory(string path);
    }
}
