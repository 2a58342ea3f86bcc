/*
 * Parses an XML termbase file into a header row of language English names, followed by one row per
 * term entry with each language's terms in its column. Columns come from the first attribute of
 * the langSet elements, collected across all entries before any data row is yielded. Element names
 * are matched with no namespace.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    internal class TbxParser : Parser
    {
        private const string TermEntryXName = "termEntry";
        private const string LanguageCodeXName = "langSet";
        private const string TermXName = "term";

        public override bool IsFirstLineFiction
        {
            get
            {
                return true;
            }
        }

        public override bool IsAutoMappingEnabled
        {
            get { return false; }
        }

        public TbxParser(string importPath, ILanguageService languageService)
            : base(importPath, languageService)
        {
        }

        public override IEnumerable<string[]> Parse()
        {
            XDocument doc;

            using (var stream = Pri.LongPath.File.Open(_importPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                doc = XDocument.Load(stream);
            }

            var termEntries = doc.Descendants(TermEntryXName).ToList();

            // DistinctBy keeps the first code seen for each resolved language, so two codes
            // resolving to the same language share one column.
            var languages = termEntries.Descendants(LanguageCodeXName).Distinct().Select(x =>
                new
                {
                    Language = _languageService.Get(x.FirstAttribute.Value, true),
                    TbxLanguage = x.FirstAttribute.Value
                }).DistinctBy(x => x.Language).ToList();

            yield return languages.Select(x => x.Language.EnglishName).ToArray();

            foreach (var termEntry in termEntries)
            {
                var rows = new string[languages.Count];

                foreach (var langSet in termEntry.Descendants(LanguageCodeXName))
                {
                    // A code that DistinctBy dropped is not found here, so its terms are left out
                    // of the row.
                    var indexOfLanguage = languages.FindIndex(x => (x.TbxLanguage == langSet.FirstAttribute.Value));

                    if (indexOfLanguage != -1)
                    {
                        // Several terms in one langSet are joined with "\n". A later langSet with
                        // the same code overwrites the cell.
                        rows[indexOfLanguage] = langSet.Descendants(TermXName).Select(x => x.Value).ToDelimitedString("\n");
                    }
                }

                // Cells that no langSet filled stay null, and an entry with no non-blank cell is
                // skipped.
                if (rows.Any(x => !string.IsNullOrWhiteSpace(x)))
                {
                    yield return rows;
                }
            }
        }
    }
}
