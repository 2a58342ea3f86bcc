/*
 * Keeps one OLE DB connection to a database file open from construction until Dispose; table names
 * and query readers all come from that connection.
 */
using System.Collections.Generic;
using System.Data.OleDb;

namespace Soltenor.Utilities.Access
{
	internal class AccessEngine : IAccessEngine
	{
		private readonly OleDbConnection _connection;

		public AccessEngine(string provider, string database)
		{
			// Nothing separates the two parts, so the provider string must end with its own
			// semicolon.
			var connectionString = string.Format("Provider={0}Data Source={1};", provider, database);
			_connection = new OleDbConnection(connectionString);
			_connection.Open();
		}

		public IEnumerable<string> GetAllUserTables()
		{
			// Runs only on first enumeration because the method is an iterator; column 2 of each
			// schema row holds the table name.
			var userTables = _connection.GetSchema("Tables", new[] { null, null, null, "Table" });

			for (var i = 0; i < userTables.Rows.Count; i++)
				yield return userTables.Rows[i][2].ToString();
		}

		public IReader GetData(string query)
		{
			var command = new OleDbCommand(query, _connection);
			return new ReaderWrapper(command.ExecuteReader());
		}

		public void Dispose()
		{
			_connection.Close();
		}
	}
}
