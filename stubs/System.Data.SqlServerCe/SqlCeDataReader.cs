// Stand-in for System.Data.SqlServerCe (SQL Server Compact): SqlCeDataReader over a SQLite reader. Columns come
// typed by their declared SQL CE types (UNIQUEIDENTIFIER, BIT, DATETIME, INT...); an integer computed by the query
// (Count(*), MAX(...)) comes back as SQL CE gives it, an int, where it fits one.
using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;

        internal SqlCeDataReader(SqliteDataReader inner) { _inner = inner; }

        private bool IsComputed(int ordinal) => string.IsNullOrEmpty(_inner.GetDataTypeName(ordinal));

        public override object GetValue(int ordinal)
        {
            var value = SqlCeException.Map(() => _inner.GetValue(ordinal));
            return value is long number && number >= int.MinValue && number <= int.MaxValue && IsComputed(ordinal) ? (object)(int)number : value;
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override Type GetFieldType(int ordinal)
        {
            var type = _inner.GetFieldType(ordinal);
            return type == typeof(long) && IsComputed(ordinal) ? typeof(int) : type;
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;
        public override int Depth => 0;
        public override bool Read() => SqlCeException.Map(() => _inner.Read());
        public override bool NextResult() => SqlCeException.Map(() => _inner.NextResult());
        public override void Close() => _inner.Close();
        /// <summary>
        /// This is the schema table SQLite's reader builds, so its rows describe SQLite's view of
        /// the columns.
        /// </summary>
        public override DataTable GetSchemaTable() => _inner.GetSchemaTable();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this, false);

        public override string GetName(int ordinal) => _inner.GetName(ordinal);
        public override int GetOrdinal(string name) => _inner.GetOrdinal(name);
        /// <summary>
        /// This gives the type text SQLite reports for the column, which is empty for a value the
        /// query computes. IsComputed depends on that emptiness to turn such integers into int.
        /// </summary>
        public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));
        public override string GetString(int ordinal) => (string)GetValue(ordinal);
        public override Guid GetGuid(int ordinal) => GetValue(ordinal) is Guid guid ? guid : new Guid(GetValue(ordinal).ToString());
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
