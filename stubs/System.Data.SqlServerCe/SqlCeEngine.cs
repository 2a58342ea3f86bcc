// Stand-in for System.Data.SqlServerCe (SQL Server Compact): SqlCeEngine (create, verify and repair a database
// file) with VerifyOption and RepairOption, handing on to SQLite.
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum VerifyOption { Default }

    public enum RepairOption { RecoverAllPossibleRows }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString) { _connectionString = connectionString ?? string.Empty; }

        private SqlCeSettings Settings => SqlCeSettings.Parse(_connectionString);

        /// <summary>Makes a new, empty database file; like SQL CE it refuses a file that exists or a missing folder.</summary>
        public void CreateDatabase()
        {
            var path = Settings.DataSource;
            if (File.Exists(path)) throw new SqlCeException(SqlCeException.FileExists, "File already exists. Try using a different database name. [ File name = " + path + " ]");
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(folder)) throw new SqlCeException(SqlCeException.InvalidPath, "The path is not valid. Check the directory for the database. [ Path = " + path + " ]");
            Run(path, false, c => { Execute(c, "PRAGMA user_version = 1"); return 0; });
        }

        /// <summary>True when the file reads back whole; false when it is damaged or no database. A lock throws 25035.</summary>
        public bool Verify(VerifyOption option)
        {
            var path = Settings.DataSource;
            if (!File.Exists(path)) throw new SqlCeException(SqlCeException.FileNotFound, "The database file cannot be found. [ Data Source = " + path + " ]");
            try
            {
                return Run(path, true, c =>
                {
                    using (var check = new SqliteCommand("PRAGMA integrity_check", c))
                    {
                        return string.Equals(Convert.ToString(check.ExecuteScalar()), "ok", StringComparison.OrdinalIgnoreCase);
                    }
                });
            }
            catch (SqlCeException e) when (e.NativeError == SqlCeException.Corrupted)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the database again in a new file from what can still be read of the old one (its tables, indexes and
        /// every row that reads), then puts it in place of the old file. A file that is no database cannot be repaired.
        /// </summary>
        public void Repair(string connectionString, RepairOption option)
        {
            var path = SqlCeSettings.Parse(connectionString ?? _connectionString).DataSource;
            var repaired = path + ".repair.tmp";
            if (File.Exists(repaired)) File.Delete(repaired);
            try
            {
                Run(repaired, false, c =>
                {
                    Execute(c, "ATTACH DATABASE @path AS damaged", path);
                    var schema = new List<string[]>();
                    using (var read = new SqliteCommand("SELECT type, name, sql FROM damaged.sqlite_master WHERE sql IS NOT NULL AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY type = 'index'", c))
                    using (var reader = read.ExecuteReader())
                    {
                        while (reader.Read()) schema.Add(new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) });
                    }
                    foreach (var item in schema)
                    {
                        Execute(c, item[2]);
                        if (item[0] == "table") CopyRows(c, item[1]);
                    }
                    Execute(c, "DETACH DATABASE damaged");
                    return 0;
                });
                File.Copy(repaired, path, true);
            }
            finally
            {
                if (File.Exists(repaired)) File.Delete(repaired);
            }
        }

        private static void CopyRows(SqliteConnection connection, string table)
        {
            var rowIds = new List<long>();
            try
            {
                using (var read = new SqliteCommand($"SELECT rowid FROM damaged.[{table}]", connection))
                using (var reader = read.ExecuteReader())
                {
                    while (reader.Read()) rowIds.Add(reader.GetInt64(0));
                }
            }
            catch (SqliteException) { } // the rows past the damage are lost
            foreach (var rowId in rowIds)
            {
                try { Execute(connection, $"INSERT INTO main.[{table}] SELECT * FROM damaged.[{table}] WHERE rowid = @rowid", rowId); }
                catch (SqliteException) { } // a row that does not read is left out
            }
        }

        private static void Execute(SqliteConnection connection, string sql, object value = null)
        {
            using (var command = new SqliteCommand(sql, connection))
            {
                if (value != null) command.Parameters.Add(new SqliteParameter(value is long ? "@rowid" : "@path", value));
                command.ExecuteNonQuery();
            }
        }

        private T Run<T>(string path, bool failIfMissing, Func<SqliteConnection, T> action) => SqlCeException.Map(() =>
        {
            using (var connection = new SqliteConnection(SqlCeSettings.ToSqlite(path, Settings.RetryTimeout, failIfMissing)))
            {
                connection.Open();
                return action(connection);
            }
        });

        public void Dispose() { }
    }
}
