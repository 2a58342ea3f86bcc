using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.ViewModels.Measurements;

namespace Soltenor.Core.AppSettings.Helpers
{
    /// <summary>
    /// Resolves the effective value of a measurement unit for a given language/culture.
    /// The shape (description) always comes from the library keyed by Id; values
    /// come from the culture-specific override when present, otherwise from the library default.
    /// </summary>
    public static class MeasurementUnitResolver
    {
        /// <summary>
        /// Computes the effective value and a flag telling whether it comes from a
        /// culture-specific override (true) or from the library default (false).
        /// </summary>
        public static ResolvedUnit Resolve(MeasurementUnit unit, MeasurementCultureSpecificSettings culture)
        {
            // Overrides are matched by Id only; with duplicate Ids the first match wins.
            var ownOverrides = culture?.LocalizedMeasurementUnits.Value;
            var own = ownOverrides?.FirstOrDefault(x => x.Id == unit.Id);

            return new ResolvedUnit
            {
                Id = unit.Id,
                Description = unit.Description ?? string.Empty,
                Default = HasValues(unit.DefaultValue) ? Clean(unit.DefaultValue) : new List<string>(),
                Own = own != null && HasValues(own.Value) ? Clean(own.Value) : null
            };
        }

        public sealed class ResolvedUnit
        {
            public Guid Id { get; internal set; }
            public string Description { get; internal set; }
            public List<string> Default { get; internal set; }   // library values (may be empty)
            /// <summary>
            /// Null means no override and an empty list means none is possible here, which keeps
            /// HasOwnValue meaningful.
            /// </summary>
            public List<string> Own { get; internal set; }        // culture-specific values, or null when none exist

            public bool HasOwnValue => Own != null;
            public List<string> Effective => Own ?? Default;
        }

        /// <summary>
        /// Produces the resolved list ready to surface through UnitsList. Each entry carries the
        /// library default value; Value is the culture-specific override when it exists, otherwise the library default.
        /// </summary>
        public static List<MeasurementViewModel> ResolveAll(IEnumerable<MeasurementUnit> units, MeasurementCultureSpecificSettings culture)
        {
            // Value is the override when present, else the library default, and DefaultValue keeps
            // the library list for resetting.
            return units
                .Select(u => Resolve(u, culture))
                .Select(r => new MeasurementViewModel
                {
                    Id = r.Id,
                    Description = r.Description,
                    DefaultValue = r.Default,
                    Value = r.Effective
                })
                .ToList();
        }

        /// <summary>
        /// True only when at least one entry is non-blank; null or [" ", ""] gives false.
        /// </summary>
        public static bool HasValues(List<string> values)
        {
            return values != null && values.Any(v => !string.IsNullOrWhiteSpace(v));
        }

        private static List<string> Clean(List<string> values)
        {
            return values
                .Where(v => !string.IsNullOrWhiteSpace(v))
                .Select(v => v.Trim())
                .ToList();
        }
    }
}
