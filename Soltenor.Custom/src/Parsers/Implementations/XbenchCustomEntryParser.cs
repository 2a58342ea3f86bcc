using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;

namespace Soltenor.Custom.Parsers.Implementations
{
    /// <summary>
    /// Reads an Xbench checklist (.xbckl): each check element holds a name and up to two term
    /// elements (type "source" or "target") with the search text and its flags (casecheck,
    /// wholeword, powersearch = "yes"; searchmode "regexp" for a regular expression). A check
    /// reports units that match both terms, an empty term matching any unit.
    /// </summary>
    internal class XbenchCustomEntryParser : BaseCustomEntryParser
    {
        public XbenchCustomEntryParser(string importPath, List<object> languages) : base(importPath, languages)
        {
        }

        public override IEnumerable<CustomCheckEntry> Parse()
        {
            var doc = XDocument.Load(_importPath);
            foreach (var check in doc.Descendants().Where(x => x.Name.LocalName == "check"))
            {
                var o = new CustomCheckEntry
                {
                    Name = { Value = (string)check.Attribute("name") ?? string.Empty },
                    IsActive = { Value = true },
                    CheckType = { Value = SearchMode.SourceAndTarget },
                    TargetLanguageIds = { Value = _languages.ToList() }
                };

                foreach (var term in check.Elements().Where(x => x.Name.LocalName == "term"))
                {
                    var settings = (string)term.Attribute("type") == "target" ? o.TargetSettings : o.SourceSettings;
                    settings.Expression.Value = term.Value;
                    settings.IsCaseSensitive.Value = IsYes(term, "casecheck");
                    settings.WholeWords.Value = IsYes(term, "wholeword");
                    settings.PowerSyntax.Value = IsYes(term, "powersearch");
                    settings.IsRegularExpression.Value = (string)term.Attribute("searchmode") == "regexp";
                }

                yield return o;
            }
        }

        private static bool IsYes(XElement term, string attribute)
        {
            return (string)term.Attribute(attribute) == "yes";
        }
    }
}
