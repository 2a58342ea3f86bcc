/*
 * Reads a termbase database through an engine from the engine manager. It yields a header row of
 * language English names, then one row per concept id holding that concept's terms in each
 * language column. Each language is a user table whose name starts with "I_". The rest of the name
 * is looked up in the mtIndexes name-to-locale map. Because Parse is an iterator, the engine opens
 * on the first enumeration and is disposed when enumeration ends or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Access;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    internal class SdltbParser : Parser
    {
        private readonly IAccessEngineManager _accessEngineManager;

        public override bool IsFirstLineFiction
        {
            get
            {
                return true;
            }
        }

        public override bool IsAutoMappingEnabled
        {
            get
            {
                return false;
            }
        }

        public SdltbParser(string importPath, ILanguageService languageService, IAccessEngineManager accessEngineManager)
            : base(importPath, languageService)
        {
            _accessEngineManager = accessEngineManager;
        }

        public override IEnumerable<string[]> Parse()
        {
            using (var engine = _accessEngineManager.Create(_importPath))
            {
                // ToList fixes the table order once, so header columns and term columns line up by
                // position.
                var termsTables = GetTermTables(engine).ToList();

                var locales = GetLocales(engine);

                yield return GetLanguageNames(termsTables, locales).ToArray();

                var terms = termsTables.Select(x => GetTerms(engine, x)).ToList();

                // Ids from all languages are merged, deduplicated and sorted ascending. A concept
                // absent from a language gets an empty cell in that column.
                var conceptIds = terms.SelectMany(x => x.Keys).Distinct().OrderBy(x => x);

                foreach (var id in conceptIds)
                {
                    yield return terms.Select(x => x.ContainsKey(id) ? x[id] : string.Empty).ToArray();
                }
            }
        }

        private static IEnumerable<string> GetTermTables(IAccessEngine engine)
        {
            return engine.GetAllUserTables().Where(x => x.StartsWith("I_"));
        }

        private static Dictionary<string, string> GetLocales(IAccessEngine engine)
        {
            var locales = new Dictionary<string, string>();

            using (var reader = engine.GetData("SELECT name, locale FROM mtIndexes"))
            {
                while (reader.Read())
                {
                    // Add throws if mtIndexes lists the same name twice.
                    locales.Add(reader.GetValue(0).ToString(), reader.GetValue(1).ToString());
                }
            }

            return locales;
        }

        private IEnumerable<string> GetLanguageNames(IEnumerable<string> tables, IDictionary<string, string> locales)
        {
            // For table I_X the two-character prefix is dropped to give X. X must be a key in
            // locales, or the indexer throws KeyNotFoundException.
            var codes = tables.Select(t => new { name = t, t = t.Remove(0, 2) }).Select(a => new
                                                                                                 {
                                                                                                     a,
                                                                                                     locale = locales[a.t]
                                                                                                 }).Select(a => a.locale);

            return codes.Select(a => _languageService.Get(a, true).EnglishName);
        }

        private static Dictionary<int, string> GetTerms(IAccessEngine engine, string table)
        {
            var terms = new Dictionary<int, string>();

            // Doubling each ']' keeps the whole table name inside the bracketed identifier.
            using (var reader = engine.GetData(string.Format("SELECT origterm, conceptid FROM [{0}]", table.Replace("]", "]]"))))
            {
                while (reader.Read())
                {
                    var term = reader.GetValue(0).ToString();
                    var conceptId = Convert.ToInt32(reader.GetValue(1));

                    // Several terms for one concept in one table are joined into a single cell,
                    // separated by Environment.NewLine, in reader order.
                    if (terms.ContainsKey(conceptId))
                    {
                        terms[conceptId] = string.Format("{0}{1}{2}", terms[conceptId], Environment.NewLine, term);
                    }
                    else
                    {
                        terms.Add(conceptId, term);
                    }
                }
            }
            return terms;
        }
    }
}
