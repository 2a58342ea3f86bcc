using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;

namespace Soltenor.Custom.Parsers.Interfaces
{
    /// <summary>
    ///     Interface for type parsers.
    /// </summary>
    // ReSharper disable once IdentifierTypo
	public interface ICustomEntryParser
    {
        /// <summary>
        ///     Parses the specified file location to return list of <see cref="CustomCheckEntry" />-s.
        /// </summary>
        /// <returns>List of custom check entries.</returns>
        IEnumerable<CustomCheckEntry> Parse();
    }
}
