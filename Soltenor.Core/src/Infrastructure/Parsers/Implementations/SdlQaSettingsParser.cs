/*
 * Loads an XML settings file and turns each regex rule element into a five-cell row: description,
 * condition, source pattern, target pattern and ignore-case flag. Every element lookup uses one
 * fixed namespace. Auto mapping is reported as disabled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    internal class SdlQaSettingsParser : Parser
    {
        private const string SettingsRuleXName = "RegExRule";
        private const string DescriptionXName = "Description";
        private const string TypeXName = "RuleCondition";
        private const string SourceRegexXName = "RegExSource";
        private const string TargetRegexXName = "RegExTarget";
        private const string IgnoreCaseXName = "IgnoreCase";

        /// <summary>
        /// Each element name below is combined with this namespace, so a file whose elements use
        /// another namespace yields no rows.
        /// </summary>
        private readonly XNamespace _namespace = "http://schemas.datacontract.org/2004/07/Sdl.Verification.QAChecker.RegEx";

        public override bool IsAutoMappingEnabled
        {
            get { return false; }
        }

        public SdlQaSettingsParser(string importPath, ILanguageService languageService)
            : base(importPath, languageService)
        {
        }

        public override IEnumerable<string[]> Parse()
        {
            XDocument doc;

            // The file opens read-only and shares read and write access, so it can be read while
            // another process has it open. The stream closes once the document is loaded.
            using (var stream = Pri.LongPath.File.Open(_importPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc = XDocument.Load(stream);
            }

            // Each chained anonymous object adds one element lookup, which is why the rule is
            // reached as a.a.a.rule. Missing source, target or ignore-case elements become empty
            // strings. Description and RuleCondition are read without a null check, so a rule
            // lacking either throws NullReferenceException when its row is enumerated.
            return from rule in doc.Descendants(_namespace + SettingsRuleXName)
                   select new
                              {
                                  rule,
                                  source = rule.Element(_namespace + SourceRegexXName)
                              }
                              into a
                              select new
                                         {
                                             a,
                                             target = a.rule.Element(_namespace + TargetRegexXName)
                                         }
                                         into a
                                         select new
                                                    {
                                                        a,
                                                        ignoreCase = a.a.rule.Element(_namespace + IgnoreCaseXName)
                                                    }
                                                    into a
                                                    select new[]
                                                               {
                                                                   a.a.a.rule.Element(_namespace + DescriptionXName).Value,
                                                                   a.a.a.rule.Element(_namespace + TypeXName).Value,
                                                                   a.a.a.source == null ? "" : a.a.a.source.Value ?? "",
                                                                   a.a.target == null ? "" : a.a.target.Value ?? "",
                                                                   a.ignoreCase == null ? "" : a.ignoreCase.Value ?? ""
                                                               };
        }
    }
}
