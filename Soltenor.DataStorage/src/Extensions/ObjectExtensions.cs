/*
 * Converts values into SQL literal text for building statements, and maps database NULL back to
 * .NET null.
 */
using System;
using System.Globalization;

namespace Soltenor.DataStorage.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToValidSqlValue(this object o)
        {
            if (o == null) return "NULL";
            var type = o.GetType();
            if (type == typeof(DateTime))
            {
                // Written to whole seconds with no zone marker, so fractional seconds are dropped.
                return string.Format("'{0}'", ((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss"));
            } 
            if (type == typeof(Guid))
            {
                return string.Format("'{0}'", o);
            }
            if (type == typeof(string))
            {
                // Single quotes are doubled so the literal stays closed: O'Neil becomes 'O''Neil'.
                var validStr = o.ToString().Replace("'", "''");
                return string.Format("'{0}'", validStr);
            }
            if (type == typeof(bool))
            {
                var b = (bool)o;
                return b ? "1" : "0";
            }

            // Other types use the invariant culture, so a decimal is written as 1.5
            // under every culture.
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        public static object ToValidNetValue(this object o)
        {
            // Any other value, DBNull excepted, is returned as the same object.
            if (o == DBNull.Value) return null;

            return o;
        }
    }
}
