using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
namespace Soltenor.Custom.Parsers.Implementations
{
    // ReSharper disable once UnusedType.Global
    // ReSharper disable once IdentifierTypo
    internal class SdlQaSettingsCustomEntryParser : BaseCustomEntryParser
    {
        /// <summary>
        /// Supplies one string array per imported check; every array must have an element at each
        /// index below or indexing throws.
        /// </summary>
        private readonly IParser _parser;

        /// <summary>
        /// Column positions inside each row returned by the parser.
        /// </summary>
        private const int DescriptionIndex = 0;
        private const int TypeIndex = 1;
        private const int SourceExpressionIndex = 2;
        private const int TargetExpressionIndex = 3;
        private const int IgnoreCaseIndex = 4;

        public SdlQaSettingsCustomEntryParser(string importPath, IParser parser, List<object> languages) : base(importPath, languages)
        {
            _parser = parser;
        }

        public override IEnumerable<CustomCheckEntry> Parse()
        {
            foreach (var l in _parser.Parse())
            {
                // Every imported check is assigned to all languages passed to the constructor,
                // copied so later edits to that list do not change the entry. Rules in the file are
                // in force there, so they arrive active; a kind with no search mode arrives disabled.
                var checkType = GetCheckType(l[TypeIndex]);
                var o = new CustomCheckEntry
                {
                    Name =
                    {
                        Value = l[DescriptionIndex]
                    },
                    IsActive =
                    {
                        Value = checkType.HasValue
                    },
                    CheckType =
                    {
                        Value = checkType ?? SearchMode.SourceAndTarget
                    },
                    TargetLanguageIds =
                    {
                        Value = _languages.ToList()
                    }
                };

                // Imported expressions are always treated as regular expressions.
                o.SourceSettings.IsRegularExpression.Value = o.TargetSettings.IsRegularExpression.Value = true;
                // Matching is case sensitive unless the column equals "True" in any casing; an
                // empty or unrecognised value gives a case-sensitive check.
                o.SourceSettings.IsCaseSensitive.Value = o.TargetSettings.IsCaseSensitive.Value = !bool.TrueString.Equals(l[IgnoreCaseIndex], StringComparison.InvariantCultureIgnoreCase);

                // A target-only rule ignores its source column, so a leftover source pattern
                // cannot narrow the search.
                o.SourceSettings.Expression.Value = l[TypeIndex] != "TargetOnly" ? l[SourceExpressionIndex] : string.Empty;
                o.TargetSettings.Expression.Value = l[TypeIndex] != "SourceOnly" ? l[TargetExpressionIndex] : string.Empty;

                yield return o;
            }
        }

        /// <summary>
        /// Maps the imported rule kind to a search mode; the grouped and "not" variants collapse
        /// into the plain modes, and any unknown kind gives none (a disabled check).
        /// </summary>
        private static SearchMode? GetCheckType(string type)
        {
            switch (type)
            {
                case "TargetAndSource":
                case "GroupedTargetAndSource":
                    return SearchMode.SourceAndTarget;
                case "TargetNotSource":
                case "TargetOnly":
                    return SearchMode.TargetNotSource;
                case "SourceNotTarget":
                case "GroupedSourceNotTarget":
                case "SourceOnly":
                    return SearchMode.SourceNotTarget;
                default:
                    return null;
            }
        }
    }
}
