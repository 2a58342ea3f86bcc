using System.ComponentModel.Composition;

namespace Soltenor.Custom.Parsers.Interfaces
{
    /// <summary>
    ///     Interface for type parser factory.
    /// </summary>
	public interface ICustomEntryParserFactory
    {
        /// <summary>
        ///     Gets the type parser for specified import path's file format.
        /// </summary>
        /// <param name="importPath">Path to the import.</param>
        ICustomEntryParser GetParser(string importPath);
    }
}
