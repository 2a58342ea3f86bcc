/*
 * Describes a storage layout as a sequence of creation scripts.
 */
using System.Collections.Generic;

namespace Soltenor.DataStorage.Schemas
{
    public interface IStorageSchema
    {
        IEnumerable<string> GetCreationScripts();
    }
}
