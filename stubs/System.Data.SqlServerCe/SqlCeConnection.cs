// Stand-in for System.Data.SqlServerCe (SQL Server Compact): SqlCeConnection, SqlCeTransaction and SqlCeException,
// handing on to SQLite (Mono.Data.Sqlite) with the database in the one file named by "Data Source".
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private SqliteConnection _inner;
        private bool _exclusive;
        private string _dataSource = string.Empty;

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        internal SqliteConnection Inner => _inner;
        internal SqliteTransaction ActiveTransaction { get; set; }

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                if (State != ConnectionState.Closed) throw new InvalidOperationException("The connection is open.");
                _connectionString = value ?? string.Empty;
                var settings = SqlCeSettings.Parse(_connectionString);
                _dataSource = settings.DataSource;
                _exclusive = settings.Exclusive;
                _inner?.Dispose();
                _inner = new SqliteConnection(SqlCeSettings.ToSqlite(settings.DataSource, settings.RetryTimeout, true));
            }
        }

        public override string DataSource => _dataSource;
        public override string Database => string.Empty;
        /// <summary>
        /// This is the version of the SQLite engine underneath, not a SQL Server Compact version
        /// number.
        /// </summary>
        public override string ServerVersion => _inner?.ServerVersion ?? string.Empty;
        public override ConnectionState State => _inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            if (_inner == null) throw new InvalidOperationException("The ConnectionString property has not been initialized.");
            // SQL CE opens only an existing file; SqlCeEngine.CreateDatabase makes it.
            if (!File.Exists(DataSource))
            {
                throw new SqlCeException(SqlCeException.FileNotFound, "The database file cannot be found. Check the path to the database. [ Data Source = " + DataSource + " ]");
            }
            SqlCeException.Map(() =>
            {
                _inner.Open();
                try
                {
                    // Reading the schema proves the file is a database and meets another process's lock.
                    Run("PRAGMA foreign_keys = ON; SELECT count(*) FROM sqlite_master");
                    if (_exclusive)
                    {
                        Run("PRAGMA locking_mode = EXCLUSIVE; BEGIN EXCLUSIVE; COMMIT");
                    }
                }
                catch
                {
                    _inner.Close();
                    throw;
                }
                return 0;
            });
        }

        private void Run(string sql)
        {
            using (var cmd = new SqliteCommand(sql, _inner)) { cmd.ExecuteNonQuery(); }
        }

        public override void Close()
        {
            ActiveTransaction = null;
            _inner?.Close();
        }

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        /// <summary>
        /// The isolationLevel argument is ignored, and a second transaction on the same connection
        /// throws until the first is committed or rolled back.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (ActiveTransaction != null) throw new InvalidOperationException("A transaction is already active on this connection.");
            ActiveTransaction = SqlCeException.Map(() => _inner.BeginTransaction());
            return new SqlCeTransaction(this, ActiveTransaction);
        }

        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                _inner?.Dispose();
                _inner = null;
            }
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        private SqliteTransaction _inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            _connection = connection;
            _inner = inner;
        }

        protected override DbConnection DbConnection => _connection;
        /// <summary>
        /// Every transaction reports ReadCommitted, whatever level was asked for. SQL Server
        /// Compact also honours RepeatableRead and Serializable, and reports the level that was
        /// requested.
        /// </summary>
        public override IsolationLevel IsolationLevel => IsolationLevel.ReadCommitted;

        public override void Commit() => End(t => t.Commit());
        public override void Rollback() => End(t => t.Rollback());

        private void End(Action<SqliteTransaction> action)
        {
            if (_inner == null) throw new InvalidOperationException("This SqlCeTransaction has completed; it is no longer usable.");
            try { SqlCeException.Map(() => { action(_inner); return 0; }); }
            finally
            {
                if (_connection.ActiveTransaction == _inner) _connection.ActiveTransaction = null;
                _inner = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // An unfinished transaction is rolled back when it is disposed.
            if (disposing && _inner != null && _connection.State == ConnectionState.Open) Rollback();
            base.Dispose(disposing);
        }
    }

    [Serializable]
    public sealed class SqlCeException : DbException
    {
        internal const int FileNotFound = 25046, Locked = 25035, Corrupted = 25017, FileExists = 25114, InvalidPath = 25009, General = 25090;

        internal SqlCeException(int nativeError, string message, Exception inner = null) : base(message, inner)
        {
            NativeError = nativeError;
        }

        /// <summary>SQL CE's own error number (25035: the file is locked by another process).</summary>
        public int NativeError { get; }

        internal static SqlCeException From(SqliteException e)
        {
            switch (e.ErrorCode)
            {
                case SQLiteErrorCode.Busy:
                case SQLiteErrorCode.Locked:
                    return new SqlCeException(Locked, "The database file is locked by another process. " + e.Message, e);
                case SQLiteErrorCode.Corrupt:
                case SQLiteErrorCode.NotADatabase:
                    return new SqlCeException(Corrupted, "The database file may be corrupted. " + e.Message, e);
                case SQLiteErrorCode.CantOpen:
                    return new SqlCeException(FileNotFound, "The database file cannot be opened. " + e.Message, e);
                default:
                    return new SqlCeException(General, e.Message, e);
            }
        }

        internal static T Map<T>(Func<T> action)
        {
            try { return action(); }
            catch (SqliteException e) { throw From(e); }
        }
    }

    /// <summary>The SQL CE connection-string keys the stand-in honours; the others (sizes, buffers) mean nothing to SQLite.</summary>
    internal sealed class SqlCeSettings
    {
        public string DataSource = string.Empty;
        public bool Exclusive;
        public int RetryTimeout = 30;

        public static SqlCeSettings Parse(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var settings = new SqlCeSettings();
            if (builder.TryGetValue("Data Source", out var source) || builder.TryGetValue("DataSource", out source)) settings.DataSource = source.ToString().Trim();
            if (builder.TryGetValue("File Mode", out var mode)) settings.Exclusive = string.Equals(mode.ToString().Trim(), "Exclusive", StringComparison.OrdinalIgnoreCase);
            if (builder.TryGetValue("File Access Retry Timeout", out var timeout) && int.TryParse(timeout.ToString(), out var seconds)) settings.RetryTimeout = seconds;
            return settings;
        }

        // Guids are kept as text, as the program writes them into its own SQL.
        public static string ToSqlite(string path, int retryTimeout, bool failIfMissing) =>
            new SqliteConnectionStringBuilder { DataSource = path, FailIfMissing = failIfMissing, BinaryGUID = false, DefaultTimeout = retryTimeout, Pooling = false }.ToString();
    }
}
