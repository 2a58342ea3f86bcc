using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommonServiceLocator;
using Microsoft.Practices.Prism.MefExtensions;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Core
{
    /// <summary>
    /// Core and Utilities composed with MEF as the program composes them, with the service locator
    /// set over the container (Core's error and segment classes resolve services through it once
    /// per process, so every Core test shares this one composition, and the Core tests run in one
    /// collection because they share its settings service).
    /// </summary>
    public sealed class CoreComposition
    {
        public static readonly CoreComposition Instance = new CoreComposition();

        public CompositionContainer Container { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        private CoreComposition()
        {
            Container = new CompositionContainer(ProgramCatalog.Of(typeof(IEventBus), typeof(ILanguageService)));
            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public LanguagePair Languages
        {
            get
            {
                var languages = Get<ILanguageService>();
                return new LanguagePair(languages.Get("en-US"), languages.Get("de-DE"));
            }
        }

        /// <summary>
        /// A file holding one unit per source/target pair, the texts split into text and tag
        /// elements as the plain-text formats split them.
        /// </summary>
        public BlFile File(string name, params (string Source, string Target)[] texts)
        {
            var languages = Get<ILanguageService>();
            var units = texts.Select(t => (ITranslationUnit)new TranslationUnit(
                new Segment(TagElementFactory.CreateElements(t.Source), true, languages),
                new Segment(TagElementFactory.CreateElements(t.Target), true, languages))).ToList();
            return new BlFile(name, units, Languages);
        }
    }
}
