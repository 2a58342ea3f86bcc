/*
 * Reads a concept-based XML terminology file and turns it into a table: a header row of column
 * names, then one row per concept group with one cell per column. The languages are gathered from
 * every `language` element up front, lowercased, and resolved once each through the language
 * service. Each concept then adds one cell to every column, so all column lists stay the same
 * length. When a language group holds several terms with a Status description, extra columns named
 * "English name (status)" are created on the fly and back-filled with empty cells. The rows are
 * produced by reading across those columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Utilities.Languages;
using File = Pri.LongPath.File;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    /// <summary>
    /// Parses Trados multilingual XML terminology files (concept-based structure).
    /// </summary>
    internal class TradosXmlParser : Parser
    {
        private const string ConceptGroupXName = "conceptGrp";
        private const string TermGroupXName = "termGrp";
        private const string LanguageGroupXName = "languageGrp";
        private const string LanguageXName = "language";
        private const string LanguageXAttributeName = "lang";
        private const string TermXName = "term";
        private const string DescriptionXName = "descrip";
        private const string TypeXAttributeName = "type";
        private const string StatusXAttributeValue = "Status";


        /// <summary>
        /// True because Parse yields a row of column names before any data rows.
        /// </summary>
        public override bool IsFirstLineFiction => true;

        public override bool IsAutoMappingEnabled => false;


        public TradosXmlParser(string importPath, ILanguageService languageService) : base(importPath, languageService)
        {
        }

        /// <summary>
        /// Parse is an iterator, so the file is not opened until enumeration starts, and the whole
        /// document is loaded and every column built before the first row is yielded.
        /// </summary>
        public override IEnumerable<string[]> Parse()
        {
            XDocument xdoc;
            // FileShare.ReadWrite lets the file be read while another process holds it open for
            // writing; the stream is disposed once the document is loaded.
            using (var stream = File.Open(_importPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                xdoc = XDocument.Load(stream);
            var conceptGroups = xdoc.Descendants(ConceptGroupXName).ToList();

            // Codes are lowercased before Distinct, so "EN" and "en" share one column and one
            // language lookup.
            var languages = conceptGroups.Descendants(LanguageXName)
                .Select(x => x.Attribute(LanguageXAttributeName).Value.ToLowerInvariant())
                .Distinct()
                .ToDictionary(x => x, x => _languageService.Get(x, true));

            // One list per language, presized to the number of concept groups, since each concept
            // adds exactly one cell.
            var columns = languages.ToDictionary(x => x.Key, x => new List<String>(conceptGroups.Count));

            for (int i = 0; i < conceptGroups.Count; i++)
            {
                // A concept can hold several language groups for the same language; they are
                // merged here under the lowercased code.
                var lgs = new Dictionary<String, List<XElement>>();
                foreach (var lg in conceptGroups[i].Descendants(LanguageGroupXName))
                {
                    var lang = lg.Element(LanguageXName).Attribute(LanguageXAttributeName).Value.ToLowerInvariant();
                    if (lgs.ContainsKey(lang))
                        lgs[lang].Add(lg);
                    else
                        lgs.Add(lang, new List<XElement> { lg });
                }

                // Columns absent from this concept get an empty cell, and that includes status
                // columns created for earlier concepts, so every list reaches length i+1.
                foreach (var missing in columns.Keys.Except(lgs.Keys))
                    columns[missing].Add(String.Empty);

                foreach (var lgPair in lgs)
                {
                    var lang = lgPair.Key;
                    var terms = lgPair.Value.SelectMany(x => x.Descendants(TermGroupXName)).ToList();
                    // A lone term goes straight into the language column, whatever its status.
                    if (terms.Count == 1)
                    {
                        columns[lang].Add(terms[0].Element(TermXName).Value);
                        continue;
                    }

                    // With zero or several terms, an empty placeholder cell is added first. A term
                    // without a status fills it below; otherwise it stays empty.
                    columns[lang].Add(String.Empty);
                    var statuses = terms
                        .Descendants(DescriptionXName)
                        .Select(d => new { d, attribute = d.Attribute(TypeXAttributeName) })
                        .Where(a => a.attribute != null && a.attribute.Value == StatusXAttributeValue)
                        .Select(a => a.d.Value)
                        .ToList();
                    foreach (var status in statuses)
                    {
                        // A new status column needs i+1 empty cells, i for the earlier concepts
                        // and one for this one, so that index i can be written below. For example,
                        // a status first seen at concept 3 gets four empty cells.
                        var newLanguage = GetFictionLanguageName(languages[lang].EnglishName, status);
                        if (!columns.ContainsKey(newLanguage))
                            columns.Add(newLanguage, Enumerable.Repeat(String.Empty, i + 1).ToList());
                    }
                    foreach (var term in terms)
                    {
                        var termValue = term.Element(TermXName).Value;
                        var description = term
                            .Descendants(DescriptionXName)
                            .Select(d => new { d, attribute = d.Attribute(TypeXAttributeName) })
                            .Where(a => a.attribute != null && a.attribute.Value == StatusXAttributeValue)
                            .Select(a => a.d.Value)
                            .FirstOrDefault();
                        // The term without a status overwrites the placeholder, so if there are
                        // several such terms the last one wins.
                        if (description == null)
                            columns[lang][columns[lang].Count - 1] = termValue;
                        else
                        {
                            var fictionLanguage =
                                GetFictionLanguageName(languages[lang].EnglishName,
                                    description);
                            // The column was created from the same status list above. If two terms
                            // share a status, the later one overwrites cell i.
                            columns[fictionLanguage][i] = termValue;
                        }
                    }
                }
            }

            var languageCount = columns.Keys.Count;
            if (languageCount == 0)
                yield break;

            // Every column has the same length, so the first column's count is the number of data
            // rows.
            var termsCount = columns.Values.First().Count;
            var termsList = columns.ToList();

            // Resolved languages show their English name. Status columns and codes that resolved
            // to Language.Unresolved show the raw key.
            yield return columns.Keys
                .Select(l => new { l, isRealLanguage = languages.ContainsKey(l) && !(languages[l].Id == Language.Unresolved.Id) })
                .Select(a => a.isRealLanguage ? languages[a.l].EnglishName : a.l)
                .ToArray();

            // The columns are transposed into rows: cell j of row t is entry t of column j.
            for (int t = 0; t < termsCount; t++)
            {
                var row = new List<String>(languageCount);
                for (int j = 0; j < languageCount; j++)
                    row.Add(termsList[j].Value[t]);
                yield return row.ToArray();
            }
        }

        private static string GetFictionLanguageName(string language, string category)
        {
            // For example, "English" and "Obsolete" give "English (Obsolete)".
            return string.Format("{0} ({1})", language, category);
        }
    }
}
