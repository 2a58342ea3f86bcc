/*
 * Creates a new ImportGlossaryManager for each file path. It pairs the parser that IParserFactory
 * picks for that path with the window, language and options services.
 */
using System.ComponentModel.Composition;
using Soltenor.Terminology.Glossaries.Intefaces;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Terminology.UIInfrastructure.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.Glossaries.Implementations
{
	[Export(typeof(IImportGlossaryFactory))]
	internal class ImportGlossaryFactory : IImportGlossaryFactory
	{
		private readonly IWindowService _windowService;
		private readonly IParserFactory _parserFactory;
		private readonly ILanguageService _languageService;
		private readonly IOptionsSettings _optionsSettings;

		[ImportingConstructor]
		public ImportGlossaryFactory(IWindowService windowService, IParserFactory parserFactory, Soltenor.Utilities.System.IPath path, ILanguageService languageService, IOptionsSettings optionsSettings)
		{
			_windowService = windowService;
			_parserFactory = parserFactory;
			_languageService = languageService;
			_optionsSettings = optionsSettings;
		}

		public IImportGlossaryManager GetManager(string path)
		{
			// Each call builds a new manager that holds this path's parser, so one manager serves
			// one file.
			var parser = _parserFactory.GetParser(path);
			return new ImportGlossaryManager(_windowService, parser, _languageService, _optionsSettings);
		}
	}
}
