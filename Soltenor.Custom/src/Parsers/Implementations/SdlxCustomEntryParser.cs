/*
 * Turns each row from the injected parser into a custom check entry, reading its fields by fixed
 * column positions. Every entry gets both expressions as regular expressions with whole-word
 * matching off, plus a copy of the constructor's language list as its targets. The two "like" flag
 * columns choose the search mode through GetCheckType.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;

namespace Soltenor.Custom.Parsers.Implementations
{
    // ReSharper disable once UnusedType.Global
    // ReSharper disable once IdentifierTypo
    internal class SdlxCustomEntryParser : BaseCustomEntryParser
    {
        private readonly IParser _sdlxParser;

        /// <summary>
        /// Column positions within each parsed row; column 5 is not read.
        /// </summary>
        private const int SourceExpressionIndex = 0;
        private const int TargetExpressionIndex = 1;
        private const int IsActiveCheckIndex = 2;
        private const int SourceLikeIndex = 3;
        private const int TargetLikeIndex = 4;
        private const int DescriptionIndex = 6;

        public SdlxCustomEntryParser(string importPath, IParser sdlxParser, List<object> languages) : base(importPath, languages)
        {
            _sdlxParser = sdlxParser;
        }

        /// <summary>
        /// Rows are produced lazily: the injected parser runs only when the result is enumerated,
        /// and runs again on every new enumeration.
        /// </summary>
        public override IEnumerable<CustomCheckEntry> Parse()
        {
            foreach (var l in _sdlxParser.Parse())
            {
                var o = new CustomCheckEntry
                {
                    IsActive =
                    {
                        Value = l[IsActiveCheckIndex] == "1"
                    },
                    Name =
                    {
                        Value = l[DescriptionIndex]
                    },
                    CheckType =
                    {
                        Value = GetCheckType(l[SourceLikeIndex], l[TargetLikeIndex])
                    },
                    TargetLanguageIds =
                    {
                        Value = _languages.ToList()
                    }
                };

                o.SourceSettings.WholeWords.Value = o.TargetSettings.WholeWords.Value = false;
                o.SourceSettings.IsRegularExpression.Value = o.TargetSettings.IsRegularExpression.Value = true;

                // Both expressions are copied verbatim, even when the chosen mode searches only
                // one side.
                o.SourceSettings.Expression.Value = l[SourceExpressionIndex];
                o.TargetSettings.Expression.Value = l[TargetExpressionIndex];
                o.TargetLanguageIds.Value = _languages.ToList();

                yield return o;
            }
        }

        /// <summary>
        /// Only exactly one flag set gives a one-sided search; both set or neither set gives a
        /// source-to-target search, e.g. "0","0" yields SourceAndTarget.
        /// </summary>
        private static SearchMode GetCheckType(string sourceLike, string targetLike)
        {
            // Flags use the same strict "1" comparison; e.g. sourceLike "1" with targetLike "0"
            // gives SourceNotTarget.
            var source = sourceLike == "1";
            var target = targetLike == "1";

            if(source && !target)
            {
                return SearchMode.SourceNotTarget;
            }

            if(!source && target)
            {
                return SearchMode.TargetNotSource;
            }

            return SearchMode.SourceAndTarget;
        }
    }
}
