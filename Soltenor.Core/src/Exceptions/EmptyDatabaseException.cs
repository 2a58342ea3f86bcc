/*
 * Exception built from a database path, which is appended to a fixed message and also kept in
 * DatabasePath.
 */
using System;

namespace Soltenor.Core.Exceptions
{
    public class EmptyDatabaseException : Exception
    {
        public EmptyDatabaseException(string databasePath)
            : base("Database exists but has no word-forms schema (empty/foreign): " + databasePath)
        {
            DatabasePath = databasePath;
        }

        public string DatabasePath { get; }
    }
}
