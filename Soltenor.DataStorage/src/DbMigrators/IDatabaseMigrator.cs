/*
 * Contract for copying an old provider's data into a new database file.
 */
using Soltenor.DataStorage.Providers;

namespace Soltenor.DataStorage.DbMigrators
{    
    public interface IDatabaseMigrator
    {
        string Migrate(IDataProvider oldProvider, string newPath);
    }
}
