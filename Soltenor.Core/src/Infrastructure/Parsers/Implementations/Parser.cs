/*
 * Holds the import path and language service shared by the file-format parsers, and defines what
 * each must supply: Parse yields rows of string cells, plus a flag for automatic mapping.
 */
using System.Collections.Generic;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    internal abstract class Parser : IParser
    {
        protected string _importPath;
        protected readonly ILanguageService _languageService;

        public abstract bool IsAutoMappingEnabled { get; }

        public abstract IEnumerable<string[]> Parse();

        protected Parser(string importPath, ILanguageService languageService)
        {
            _importPath = importPath;
            _languageService = languageService;
        }

        /// <summary>
        /// TbxParser and SdltbParser override this to true, as their first yielded row holds
        /// language names.
        /// </summary>
        public virtual bool IsFirstLineFiction
        {
            get { return false; }
        }

        public string ImportPath
        {
            get { return _importPath; }
        }
    }
}
