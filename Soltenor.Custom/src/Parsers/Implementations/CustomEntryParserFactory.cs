/*
 * Picks a custom-entry parser for an import file from the file's extension and hands it the
 * language codes, which are gathered once when the factory is built. The factory is exported
 * through MEF as ICustomEntryParserFactory. GetParser gives the two rule-file formats a general
 * parser from IParserFactory and the JSON format the serialization service. It throws
 * NotSupportedException for any other extension.
 */
namespace Soltenor.Custom.Parsers.Implementations
{
    using Core.Infrastructure.Parsers.Interfaces;
    using Interfaces;
    using global::Soltenor.Presentation.Languages.Interfaces;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Utilities.Languages;
    using System.Linq;
    using Utilities.Serialization;
    using Utilities.System;

    [Export(typeof(ICustomEntryParserFactory))]
    class CustomEntryParserFactory : ICustomEntryParserFactory
    {
        private readonly ISystemUtils _systemUtils;
        private readonly IParserFactory _parserFactory;

        private readonly IJsonSerializationService _jsonSerializationService;

        private readonly List<object> _languages;

        [ImportingConstructor]
        public CustomEntryParserFactory(
            ISystemUtils systemUtils,
            IParserFactory parserFactory,
            IProjectLanguageService languageService,
            IJsonSerializationService jsonSerializationService)
        {
            _systemUtils = systemUtils;
            _parserFactory = parserFactory;
            _jsonSerializationService = jsonSerializationService;

            // ToList takes a snapshot here, so languages that the service offers later are not
            // seen. The same list instance is passed to every parser this factory creates.
            this._languages = languageService
                              .GetAvailableLanguages()
                              .Select(x => (object)x.Code)
                              .ToList();
        }

        public ICustomEntryParser GetParser(string importPath)
        {
            // The cases include the leading dot. Lower-casing makes 'Checks.RGX' take the same
            // branch as 'checks.rgx'.
            switch (this._systemUtils.Path.GetExtension(importPath).ToLowerInvariant())
            {
                case ".xbckl":
                    return new XbenchCustomEntryParser(
                        importPath,
                        this._languages);

                case ".rgx":
                    return new SdlxCustomEntryParser(
                        importPath,
                        this._parserFactory.GetParser(importPath),
                        this._languages);

                case ".sdlqasettings":
                    return new SdlQaSettingsCustomEntryParser(
                        importPath,
                        this._parserFactory.GetParser(importPath),
                        this._languages);

                case ".vchecks":
                    return new JsonCustomEntryParser(
                        importPath, 
                        this._jsonSerializationService,
                        this._languages);

                // Files with no extension or an unlisted one, such as '.txt', end here and throw
                // instead of returning null.
                default:
                    throw new System.NotSupportedException("Not supported custom entry");
            }
        }
    }
}
