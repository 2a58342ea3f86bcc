/*
 * Exposes a fixed yyyy-MM-dd constant as a DateTime, parsed with the invariant culture on every
 * read.
 */
using System;
using System.Globalization;

namespace Soltenor.Utilities.App
{
    public static class ReleaseDate
    {
        private const string Value = "2026-11-10";

        public static DateTime Current => DateTime.ParseExact(Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
