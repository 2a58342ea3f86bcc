using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NPOI.SS.UserModel;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Presentation.Languages.ViewModels;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Terminology;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Domain.Glossaries;
using Soltenor.Terminology.Glossaries;
using Soltenor.Terminology.Glossaries.Intefaces;
using Soltenor.Terminology.UIInfrastructure.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Terminology
{
    /// <summary>
    /// Glossary import and export. The glossary list's import (TerminologyListViewModel, whose
    /// commands name WPF types) takes the files the exchange manager supports by the import dialog's
    /// filters, then imports each through the exchange manager; the test takes the same steps. The
    /// import factory takes the options settings, whose interface names a WPF type, so no
    /// implementation loads under Mono: the factory is built with none, and the test maps the
    /// language header columns as the automatic mapping does (term column to the other language's
    /// column), since deciding on the mapping dialog reads those options.
    /// </summary>
    [Collection("Core")]
    public class GlossaryTests
    {
        private static List<Term> Import(string name)
        {
            var c = ProgramComposition.Instance;
            var factoryType = typeof(TerminologyPart).Assembly.GetType("Soltenor.Terminology.Glossaries.Implementations.ImportGlossaryFactory");
            var factory = (IImportGlossaryFactory)Activator.CreateInstance(factoryType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { c.Get<IWindowService>(), c.Get<IParserFactory>(), c.Get<IPath>(), c.Get<ILanguageService>(), null }, null);
            var exchangeType = typeof(TerminologyPart).Assembly.GetType("Soltenor.Terminology.Glossaries.Implementations.ExchangeGlossaryManager");
            var exchange = (IExchangeGlossaryManager)Activator.CreateInstance(exchangeType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { factory, c.Get<IDialogFiltersService>(), c.Get<IExportGlossaryManager>() }, null);
            var path = ProgramComposition.Data("terminology", name);
            Assert.True(exchange.IsFileSupported(path));
            var manager = factory.GetManager(path);
            var parsed = manager.Parse();
            var languages = c.Get<ILanguageService>();
            var headers = parsed.Lines[0];
            var mapping = new GlossaryColumnsMappingModel
            {
                TermColumnHeader = headers[0],
                CorrectColumnHeader = headers[1],
                SourceLanguage = new LanguageViewModel(Resolve(languages, headers[0]), LangKind.Source),
                TargetLanguage = new LanguageViewModel(Resolve(languages, headers[1]), LangKind.Target)
            };
            return exchange.Merge(manager.CreateTerms(parsed, new List<GlossaryColumnsMappingModel> { mapping }, new ImportGlossaryCriteria { Mode = ImportGlossaryMode.Universal, IgnoreTheFirstRow = true })).ToList();
        }

        private static Language Resolve(ILanguageService languages, string header)
        {
            var byName = languages.GetByEnglishName(header, true);
            return byName.Id != Language.Unresolved.Id ? byName : languages.Get(header, true);
        }

        [Theory]
        [InlineData("glossary.xlsx")]
        [InlineData("glossary.csv")]
        [InlineData("glossary.tbx")]
        public void ImportedGlossaryBecomesTerms(string name)
        {
            var languages = ProgramComposition.Instance.Languages;
            var terms = Import(name);

            Assert.Equal(new[] { "server>Server", "file>Datei" }, terms.Select(t => t.SourceTerm + ">" + string.Join("|", t.CorrectTranslations)).ToArray());
            Assert.All(terms, t => Assert.Equal((languages.Source.Id, languages.Target.Id), (t.SourceLanguageId, t.TargetLanguageId)));
        }

        [Fact]
        public void ExportedGlossaryHoldsSourceAndTargetColumns()
        {
            var c = ProgramComposition.Instance;
            var path = Path.Combine(ProgramComposition.NewFolder("terminology"), "exported.xlsx");
            var terms = Import("glossary.csv");
            terms[1].ForbiddenTranslations = new List<string> { "File" };

            c.Get<IExportGlossaryManager>().ExportGlossary(terms, path);

            using (var workbook = WorkbookFactory.Create(path))
            {
                var sheet = workbook.GetSheetAt(0);
                var rows = Enumerable.Range(0, 3).Select(r => string.Join(",", Enumerable.Range(0, 3).Select(i => sheet.GetRow(r)?.GetCell(i)?.StringCellValue))).ToArray();
                Assert.Equal(new[] { "English (United States),German,German (Forbidden)", "server,Server,", "file,Datei,File" }, rows);
            }
        }
    }
}
