/*
 * Builds SQL text for insert, update, select and soft-delete statements. Values are written into
 * the text through ToValidSqlValue rather than passed as parameters.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.DataStorage.Extensions;
using Soltenor.Utilities.Extensions;

namespace Soltenor.DataStorage.Helpers
{
    [Export(typeof(IQueryHelper))]
    class QueryHelper : IQueryHelper
    {
        public string GetInsertQuery(Hashtable data, string tableName)
        {
            // Column names are the table's string keys whose values are not null, joined with
            // commas. The values come from the table's Values collection.
            var keys = data.Keys.OfType<string>().Where(x => data[x] != null).ToDelimitedString(",");
            var values = data.Values.OfType<object>().Select(x => x.ToValidSqlValue()).ToDelimitedString(",");
            return $"INSERT INTO [{tableName}] ({keys}) VALUES({values})";
        }

        public string GetUpdateQuery(Hashtable data, string tableName, string primaryKeyName, object id)
        {
            var pairs = data.Keys.OfType<string>().Select(x => $"[{x}]={data[x].ToValidSqlValue()}").ToDelimitedString(",");
            return $"UPDATE [{tableName}] SET {pairs} WHERE {primaryKeyName} = {id.ToValidSqlValue()}";
        }

        public string GetSelectQuery(string tableName)
        {
            return $"SELECT * FROM [{tableName}]";
        }

        /// <summary>
        /// Marks every row of the table deleted and stamps it with the current UTC time, so no row
        /// is physically removed.
        /// </summary>
        public string GetDeleteAllQuery(string tableName)
        {
            return $"UPDATE [{tableName}] SET ModifiedDateTime = {DateTime.UtcNow.ToValidSqlValue()}, IsDeleted = {true.ToValidSqlValue()}";
        }
    }
}
