/*
 * Builds SQL text for insert, update, select and delete-all statements from column-name hashtables
 * and table names.
 */
using System.Collections;

namespace Soltenor.DataStorage.Helpers
{
    public interface IQueryHelper
    {
        string GetInsertQuery(Hashtable data, string tableName);
        string GetUpdateQuery(Hashtable data, string tableName, string primaryKeyName, object id);
        string GetSelectQuery(string tableName);
        string GetDeleteAllQuery(string tableName);
    }
}
