// Stand-in for System.Data.SqlServerCe (SQL Server Compact): SqlCeCommand, handing on to a SQLite command, and the
// rewrite of the SQL CE statements the program issues (INFORMATION_SCHEMA.TABLES, GETDATE(), ALTER TABLE ... ADD
// CONSTRAINT) into SQLite's. Values the stand-in passes to its own SQL go as parameters.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private SqlCeConnection _connection;

        public override string CommandText { get; set; } = string.Empty;
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get => _connection; set => _connection = (SqlCeConnection)value; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();
        public override void Cancel() => _inner.Cancel();
        public override void Prepare() { }

        public override int ExecuteNonQuery() =>
            Execute(c => SqlCeDialect.TryAddConstraint(c, CommandText) ? 0 : c.ExecuteNonQuery());

        // The first column of the first row, typed as SQL CE types it (Count(*) is an int).
        public override object ExecuteScalar()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) =>
            Execute(c => new SqlCeDataReader(c.ExecuteReader(behavior)));

        private T Execute<T>(Func<SqliteCommand, T> run)
        {
            if (_connection == null || _connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command requires an open and available connection.");
            }
            // Every command on the connection takes part in its active transaction, as the program expects.
            _inner.Connection = _connection.Inner;
            _inner.Transaction = _connection.ActiveTransaction;
            _inner.CommandText = SqlCeDialect.Rewrite(CommandText);
            return SqlCeException.Map(() => run(_inner));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    internal static class SqlCeDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        private static readonly Regex Literal = new Regex("'(?:[^']|'')*'", Options);
        private static readonly Regex InformationSchemaTables = new Regex(@"\bINFORMATION_SCHEMA\s*\.\s*TABLES\b", Options);
        private static readonly Regex GetDate = new Regex(@"\bGETDATE\s*\(\s*\)", Options);
        private static readonly Regex AddConstraint = new Regex(@"^\s*ALTER\s+TABLE\s+\[?(?<table>\w+)\]?\s+ADD\s+(?<constraint>CONSTRAINT\s[\s\S]*?)[\s;]*$", Options);

        // SQL CE compares names regardless of case.
        private const string TablesView = "(SELECT name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!')";
        // GETDATE() is local time; the text form matches the one the program writes its dates in.
        private const string Now = "(datetime('now', 'localtime'))";

        /// <summary>Rewrites SQL CE names outside string literals, so the values in the SQL are left as they are.</summary>
        public static string Rewrite(string sql)
        {
            var result = new StringBuilder(sql.Length);
            var last = 0;
            foreach (Match literal in Literal.Matches(sql))
            {
                result.Append(RewriteCode(sql.Substring(last, literal.Index - last))).Append(literal.Value);
                last = literal.Index + literal.Length;
            }
            return result.Append(RewriteCode(sql.Substring(last))).ToString();
        }

        private static string RewriteCode(string code) => GetDate.Replace(InformationSchemaTables.Replace(code, TablesView), Now);

        /// <summary>
        /// SQLite cannot add a constraint to a table, so "ALTER TABLE t ADD CONSTRAINT ..." builds the table again with
        /// the constraint, copies its rows and indexes, and puts it in place of the old one, all or nothing.
        /// </summary>
        public static bool TryAddConstraint(SqliteCommand command, string sql)
        {
            var match = AddConstraint.Match(sql);
            if (!match.Success) return false;

            var table = match.Groups["table"].Value;
            var rebuilt = table + "__sqlce_rebuild";
            var create = Query(command, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE", table);
            if (create.Count == 0) throw new SqliteException((int)SQLiteErrorCode.Error, "no such table: " + table);
            var indexes = Query(command, "SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @name COLLATE NOCASE AND sql IS NOT NULL", table);

            var columns = create[0].Substring(create[0].IndexOf('('));
            columns = columns.Substring(0, columns.LastIndexOf(')')) + ", " + Rewrite(match.Groups["constraint"].Value) + ")";

            Run(command, "SAVEPOINT sqlce_add_constraint");
            try
            {
                Run(command, $"CREATE TABLE [{rebuilt}] {columns}");
                Run(command, $"INSERT INTO [{rebuilt}] SELECT * FROM [{table}]");
                Run(command, $"DROP TABLE [{table}]");
                Run(command, $"ALTER TABLE [{rebuilt}] RENAME TO [{table}]");
                foreach (var index in indexes) Run(command, index);
                Run(command, "RELEASE sqlce_add_constraint");
            }
            catch
            {
                Run(command, "ROLLBACK TO sqlce_add_constraint");
                Run(command, "RELEASE sqlce_add_constraint");
                throw;
            }
            return true;
        }

        private static List<string> Query(SqliteCommand command, string sql, string name)
        {
            var result = new List<string>();
            using (var query = new SqliteCommand(sql, command.Connection, command.Transaction))
            {
                query.Parameters.Add(new SqliteParameter("@name", name));
                using (var reader = query.ExecuteReader())
                {
                    while (reader.Read()) result.Add(reader.GetString(0));
                }
            }
            return result;
        }

        private static void Run(SqliteCommand command, string sql)
        {
            using (var run = new SqliteCommand(sql, command.Connection, command.Transaction)) { run.ExecuteNonQuery(); }
        }
    }
}
