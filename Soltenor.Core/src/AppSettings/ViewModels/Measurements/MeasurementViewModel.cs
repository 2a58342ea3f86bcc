using System;
using System.Collections.Generic;

namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    /// <summary>
    /// A unit as a check uses it: the library spellings and the ones in force for a culture.
    /// </summary>
    public class MeasurementViewModel
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public List<string> DefaultValue { get; set; }
        public List<string> Value { get; set; }
    }
}
