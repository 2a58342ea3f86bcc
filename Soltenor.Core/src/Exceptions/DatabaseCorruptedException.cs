/*
 * Exception that wraps the underlying failure as its inner exception and exposes the reported
 * database path through DatabasePath.
 */
using System;

namespace Soltenor.Core.Exceptions
{
    public class DatabaseCorruptedException : Exception
    {
        public DatabaseCorruptedException(string databasePath, Exception innerException)
            : base("Database is corrupted and cannot be repaired: " + databasePath, innerException)
        {
            DatabasePath = databasePath;
        }

        public string DatabasePath { get; }
    }
}
