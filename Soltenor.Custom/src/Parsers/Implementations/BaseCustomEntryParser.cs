/*
 * Base for custom-entry parsers that keeps the import path and the shared list of language codes
 * for subclasses, each of which supplies its own Parse.
 */
namespace Soltenor.Custom.Parsers.Implementations
{
    using Core.AppSettings.SpecificSettings.Custom;
    using Interfaces;
    using System.Collections.Generic;

    abstract class BaseCustomEntryParser : ICustomEntryParser
    {
        protected readonly string _importPath;
        protected readonly List<object> _languages;

        protected BaseCustomEntryParser(
            string importPath,
            List<object> languages)
        {
            _importPath = importPath;
            _languages = languages;
        }

        public abstract IEnumerable<CustomCheckEntry> Parse();
    }
}
