/*
 * Chooses and builds a parser for an import file from its lowercased extension, passing each one
 * only the services it needs. The factory is exported for composition, and its dependencies arrive
 * through the importing constructor. The three spreadsheet extensions share one parser. The .csv,
 * .txt and .rgx extensions share the delimited-text parser with different delimiter sets. The
 * other four extensions each get a parser of their own, and any unlisted extension throws.
 */
using System;
using System.ComponentModel.Composition;
using Soltenor.Core.Domain.XlsFiles.Interfaces;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Utilities.Access;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    [Export(typeof(IParserFactory))]
    internal class ParserFactory : IParserFactory
    {
        private readonly ISystemUtils _systemUtils;
        private readonly ILanguageService _languageService;
        private readonly IAccessEngineManager _accessEngineManager;
        private readonly IXlsRowReader _xlsRowReader;

        [ImportingConstructor]
        public ParserFactory(ISystemUtils systemUtils, ILanguageService languageService, IAccessEngineManager accessEngineManager, IXlsRowReader xlsRowReader)
        {
            _systemUtils = systemUtils;
            _languageService = languageService;
            _accessEngineManager = accessEngineManager;
            _xlsRowReader = xlsRowReader;
        }

        public IParser GetParser(string importPath)
        {
            // Lowercasing makes .CSV and .csv take the same branch.
            var extension = _systemUtils.Path.GetExtension(importPath).ToLowerInvariant();

            switch (extension)
            {
                case ".xls":
                case ".xlsx":
                case ".xlsm":
                    return new XlsParser(importPath, _languageService, _xlsRowReader);
                case ".csv":
                    // Both delimiters are passed; CsvParser splits on the one the first line holds.
                    return new CsvParser(importPath, _languageService, _systemUtils, new[] { ";", "," });
                case ".txt":
                case ".rgx":
                    // Tab is the only candidate, so it is used even when the first line holds
                    // none.
                    return new CsvParser(importPath, _languageService, _systemUtils, new[] { "\t" });
                case ".tbx":
                    return new TbxParser(importPath, _languageService);
                case ".xml":
                    return new TradosXmlParser(importPath, _languageService);
                case ".sdltb":
                    return new SdltbParser(importPath, _languageService, _accessEngineManager);
                case ".sdlqasettings":
                    return new SdlQaSettingsParser(importPath, _languageService);
            }

            // The message carries the lowercased extension that matched no case.
            throw new ArgumentException(string.Format("Unsupported imported file format: {0}", extension));
        }
    }
}
