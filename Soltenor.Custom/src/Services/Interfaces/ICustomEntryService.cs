using System.Collections.Generic;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;

namespace Soltenor.Custom.Services.Interfaces
{
    /// <summary>
    ///     Interface for service class that handles import operations for custom check entries.
    /// </summary>
	public interface ICustomEntryService
    {
        /// <summary>
        ///     Imports the specified custom check entries from file path.
        /// </summary>
        /// <param name="importPath">Path to the import file.</param>
        /// <returns>List of <see cref="CustomCheckEntry" />-s.</returns>
        Task<IEnumerable<CustomCheckEntry>> ImportAsync(string importPath);
    }
 }
