/*
 * Finds untranslatable terms that appear on one side of a translation unit but are missing, or
 * counted differently, on the other side, and turns them into CommonError objects after consulting
 * the custom ignore rules. NotFoundUntrasnlatablesFromList handles the user's term list through
 * the tokenization and tokenized search services. NotFoundAutoUntranslatables handles terms
 * detected by pattern. Both work on tag-free views, swap source and target when isForward is
 * false, and pass their ranges to CreateCommonError, which swaps them back. The two regexes and
 * the term list are built once in the constructor, while IgnoreDifferentSpaceTypes and
 * IncludeMixedLettersDigits are read on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Core.Services;
using Soltenor.Utilities.Regexes;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Formal.Checks.Untranslatables
{
    public abstract class UntranslatablesCheck : BaseCheck
    {
        private const string Hypen = "-";
        private const string Underscore = "_";
        private readonly ITokenizationService _tokenizationService;
        private readonly ITokenizedSearchService _tokenizedSearchService;
        private readonly ICustomIgnoresService _ignores;
        private readonly UntranslatablesSettings _settings;
        private readonly Regex _autoUntranslatables;
        private readonly Regex _exceptions;
        private readonly List<string> _untranslatablesList;

        protected UntranslatablesCheck(
            UntranslatablesSettings settings,
            ITokenizationService tokenizationService,
            ITokenizedSearchService tokenizedSearchService,
            ICustomIgnoresService ignores)
        {
            _settings = settings;
            _tokenizationService = tokenizationService;
            _tokenizedSearchService = tokenizedSearchService;
            _ignores = ignores;
            _autoUntranslatables = CreateAutoUntranslatablesRegex();
            _exceptions = CreateExceptionsRegex();
            // Blank entries are dropped and the rest are sorted longest first, so the IsSubToken
            // filter in the list check compares later, shorter terms against matches that longer
            // terms have already claimed.
            _untranslatablesList = _settings.UntranslatablesList.Value
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .OrderByDescending(u => u.Length)
                .ToList();
        }

        /// <summary>
        /// Derived checks decide which of the protected helpers, and which directions, run for a
        /// unit.
        /// </summary>
        protected abstract override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit);

        /// <summary>
        /// Builds a word-bounded alternation of the enabled Latin case patterns. With both settings
        /// on, the builder grows to "\b(mixed)|(upper)|"; the trailing pipe is then cut and "\b"
        /// appended, giving "\b(mixed)|(upper)\b".
        /// </summary>
        private Regex CreateAutoUntranslatablesRegex()
        {
            var regexString = new System.Text.StringBuilder("\\b");

            if (_settings.IncludeMixedCaseLatin.Value)
                regexString.AppendFormat("({0})|", MixedCaseLatin);
            if (_settings.IncludeUpperCaseLatin.Value)
                regexString.AppendFormat("({0})|", UpperCaseLatin);

            // With neither pattern enabled only the opening "\b" is present, and an empty pattern
            // is returned instead.
            if (regexString.ToString() == "\\b")
                return new Regex(string.Empty);

            regexString.Remove(regexString.Length - 1, 1);
            regexString.Append("\\b");
            return new Regex(regexString.ToString());
        }

        /// <summary>
        /// Builds a regex anchored at both ends that accepts a whole value when it is one of the
        /// following: a measurement unit such as kV, kHz, kWh, mL, mAh, mM or hPa; an English
        /// ordinal such as "21st" or "13th" with an optional word suffix; or a user entry joined to
        /// a number. NotFoundAutoUntranslatables uses it to drop such values.
        /// </summary>
        private Regex CreateExceptionsRegex()
        {
            var regexString = new System.Text.StringBuilder($"^(({MeasurementUnits})|({EnglishOrdinal})");
            // AfterDigitsIgnores is a space-separated string. Each entry becomes two alternatives:
            // a FuzzyRealNumber match followed by the entry, and the entry followed by one.
            // Entries are inserted unescaped, so they are read as regex syntax.
            var userExceptions = _settings.AfterDigitsIgnores.Value
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => s != " ")
                .ToList();
            if (userExceptions.Any())
            {
                foreach (var exception in userExceptions)
                {
                    var regex = $"({Soltenor.Utilities.Regexes.RegexUtils.Numbers.FuzzyRealNumber}({exception}))|(({exception}){Soltenor.Utilities.Regexes.RegexUtils.Numbers.FuzzyRealNumber})";
                    regexString.AppendFormat("|({0})", regex);
                }
            }

            regexString.Append(")$");
            return new Regex(regexString.ToString());
        }

        /// <summary>
        /// Checks each list term found on the direction's source side against the other side, and
        /// yields at most one error for the whole unit, gathering the ranges of every offending
        /// term. Forward reports terms missing from the target, or present there with a different
        /// count. Reverse reports only terms in the unit's target that are absent from its source.
        /// Because it is an iterator, nothing runs until the result is enumerated.
        /// </summary>
        protected IEnumerable<CommonError> NotFoundUntrasnlatablesFromList(ITranslationUnit unit, bool isForward = false)
        {
            var kind = isForward ? Core.Checking.Errors.ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound : Core.Checking.Errors.ErrorKind.Formal.Untranslatables.ReverseUntranslatableNotFound;
            var sourceView = isForward ? unit.Source.Views.OmitTags : unit.Target.Views.OmitTags;
            var targetView = isForward ? unit.Target.Views.OmitTags : unit.Source.Views.OmitTags;
            var targetText = isForward ? unit.Target.Views.OmitTags.Text : unit.Source.Views.OmitTags.Text;
            var sourceText = sourceView.Text;
            var language = unit.Languages.Source;
            var crop = new List<SegmentRange>();
            var cropSource = new List<SegmentRange>();
            var foundSourceUntranslatables = new List<TextToken>();
            var foundTargetUntranslatables = new List<TextToken>();
            var hasNumbersDiffs = false;
            var ignoredNoErrorDetected = false;
            var autoIgnoredMatch = (string)null;
            var ignoreDifferenetSpaceTypesFromUser = _settings.IgnoreDifferentSpaceTypes.Value;

            // Both sides are tokenized once and reused for every term; only the term itself is
            // tokenized inside the loop.
            var sourceTokens = _tokenizationService.Tokenize(null, sourceText, ignoreDifferenetSpaceTypesFromUser);
            var targetTokens = _tokenizationService.Tokenize(null, targetText, ignoreDifferenetSpaceTypesFromUser);

            foreach (var untranslatable in _untranslatablesList)
            {
                // Reset per term, because an earlier term may have switched kind to
                // DifferentNumberOfUntranslatables, which must not carry into the next term's
                // ignore lookup.
                kind = isForward ? Core.Checking.Errors.ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound : Core.Checking.Errors.ErrorKind.Formal.Untranslatables.ReverseUntranslatableNotFound;

                var untranslatableTokens = _tokenizationService.Tokenize(null, untranslatable, ignoreDifferenetSpaceTypesFromUser);

                // Matches for which IsSubToken holds against a match accepted for an earlier,
                // longer term are discarded, so text already claimed by a longer term is not
                // counted again.
                var foundSource = _tokenizedSearchService.FindText(sourceTokens, null, untranslatableTokens, null, ignoreDifferenetSpaceTypesFromUser)
                    .Where(t => !foundSourceUntranslatables.Any(t.IsSubToken)).ToList();
                if (foundSource.Any())
                {
                    var foundTarget = _tokenizedSearchService
                        .FindText(targetTokens, null, untranslatableTokens, null, ignoreDifferenetSpaceTypesFromUser)
                        .Where(t => !foundTargetUntranslatables.Any(t.IsSubToken))
                        .ToList();

                    // Matches are claimed only when the term occurs on both sides; a term missing
                    // from the target leaves its source matches unclaimed for shorter terms.
                    if (foundTarget.Any())
                    {
                        foundSourceUntranslatables.AddRange(foundSource);
                        foundTargetUntranslatables.AddRange(foundTarget);
                    }

                    if (foundSource.Count != foundTarget.Count)
                    {
                        var sourceRanges = foundSource.Select(m => sourceView.GetRange(m.Index, m.Length)).ToList();
                        var targetRanges = foundTarget.Select(m => targetView.GetRange(m.Index, m.Length)).ToList();

                        // Here the term is on both sides but with different counts. Reverse skips
                        // the term entirely, leaving count mismatches to the forward pass. Forward
                        // relabels it as a count difference and records that for the final error
                        // kind.
                        if (foundSource.Count > 0 && foundTarget.Count > 0)
                        {
                            if (!isForward)
                                continue;
                            kind = Core.Checking.Errors.ErrorKind.Formal.Untranslatables.DifferentNumberOfUntranslatables;
                            hasNumbersDiffs = true;
                        }

                        var errorSources = isForward ? sourceRanges : targetRanges;
                        var errorTargets = isForward ? targetRanges : sourceRanges;

                        var ignoredSources = new List<SegmentRange>();
                        var ignoredTargets = new List<SegmentRange>();
                        // DefaultIfEmpty makes an empty side contribute one default range, so
                        // ShouldBeIgnored is still called for each range on the non-empty side.
                        // Every pairing is tried, and a range flagged by any pairing is queued for
                        // removal.
                        foreach (var es in errorSources.DefaultIfEmpty())
                        {
                            foreach (var et in errorTargets.DefaultIfEmpty())
                            {
                                var ignore = _ignores.ShouldBeIgnored(unit, kind, es, et);
                                if (ignore.IsIgnored)
                                {
                                    if (ignore.FoundIgnoreInSource)
                                        ignoredSources.Add(es);
                                    if (ignore.FoundIgnoreInTarget)
                                        ignoredTargets.Add(et);
                                }

                                if(ignore.ShouldMarkAsNoError)
                                {
                                    ignoredNoErrorDetected = true;
                                    autoIgnoredMatch = autoIgnoredMatch ?? ignore.MatchedRuleName;
                                }
                            }
                        }
                        // errorSources and errorTargets are the same list objects as sourceRanges
                        // and targetRanges (swapped in reverse), so removing ignored ranges here
                        // changes the counts compared below.
                        foreach (var ignored in ignoredSources)
                        {
                            errorSources.Remove(ignored);
                        }

                        foreach (var ignored in ignoredTargets)
                        {
                            errorTargets.Remove(ignored);
                        }

                        // The counts are compared after ignores. For example, forward with 2
                        // source ranges and 1 target range: an ignore rule that removes one source
                        // range leaves 1 against 1, and nothing is reported. Otherwise the
                        // direction's source ranges go to crop and the other side's ranges to
                        // cropSource.
                        if (sourceRanges.Count != targetRanges.Count)
                        {
                            crop.AddRange(sourceRanges);
                            cropSource.AddRange(targetRanges);
                        }
                    }
                }
            }

            if (crop.Any())
            {
                // Any count mismatch among the terms makes the whole error a count difference;
                // otherwise kind still holds the direction's not-found kind from the last reset.
                // If some ignore rule asked to mark the result as no error, the first matching
                // rule name is attached.
                var finalKind = hasNumbersDiffs
                    ? Core.Checking.Errors.ErrorKind.Formal.Untranslatables.DifferentNumberOfUntranslatables
                    : kind;

                var error = CreateCommonError(unit, finalKind, crop, cropSource, isForward);
                if (ignoredNoErrorDetected)
                {
                    error.SetAutoIgnored(autoIgnoredMatch);
                }

                yield return error;
            }
        }

        /// <summary>
        /// Reports pattern-detected terms found on the direction's source side whose exact text is
        /// not among the other side's auto matches, and returns one error per such range. The
        /// patterns are the enabled Latin case patterns and, when IncludeMixedLettersDigits is on,
        /// letter-digit tokens. Unlike the list check, it builds its result eagerly, and every
        /// error carries the direction's not-found kind.
        /// </summary>
        protected IEnumerable<CommonError> NotFoundAutoUntranslatables(ITranslationUnit unit, bool isForward = false)
        {
            var kind = isForward ? Core.Checking.Errors.ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound : Core.Checking.Errors.ErrorKind.Formal.Untranslatables.ReverseUntranslatableNotFound;
            var sourceView = isForward ? unit.Source.Views.OmitTags : unit.Target.Views.OmitTags;
            var targetView = isForward ? unit.Target.Views.OmitTags : unit.Source.Views.OmitTags;
            var sourceMixedLettersDigits = _settings.IncludeMixedLettersDigits.Value
                ? FindMixedLettersDigits(sourceView, targetView)
                : new List<SegmentRangeMatch>();
            var targetAutoMatches = targetView.GetRangeMatches(_autoUntranslatables);

            // A match survives only if no target auto match has the identical value and the
            // exceptions regex does not accept its whole value. For example, a source "kWh"
            // matches the mixed-case pattern but is dropped by the measurement-unit exception even
            // when the target lacks it.
            var crop = sourceView.GetRangeMatches(_autoUntranslatables).Union(sourceMixedLettersDigits)
                .Where(m => !targetAutoMatches.Any(x => x.Value == m.Value) && !_exceptions.IsMatch(m.Value))
                .Select(m => new SegmentRange(m.Ranges)).ToList();

            // In forward mode cropSource is crop itself, and in reverse cropTarget is. Either way,
            // the outer loop variable below is a range in the unit's source and the inner one a
            // range in its target, and removing ignored ranges from whichever list is crop is what
            // suppresses errors.
            var cropSource = isForward ? crop : targetAutoMatches.OfType<SegmentRange>().ToList();
            var cropTarget = isForward ? targetAutoMatches.OfType<SegmentRange>().ToList() : crop;

            var ignoredCrop = new List<SegmentRange>();
            var ignoredCropSource = new List<SegmentRange>();

            var ignoredNoErrorDetected = false;
            var autoIgnoredMatch = (string)null;

            foreach (var srcItem in cropSource.DefaultIfEmpty())
            {
                foreach (var trgItem in cropTarget.DefaultIfEmpty())
                {
                    IgnoreResult ignore = _ignores.ShouldBeIgnored(unit, kind, srcItem, trgItem);

                    if (ignore.IsIgnored)
                    {
                        if (ignore.FoundIgnoreInSource)
                            ignoredCrop.Add(srcItem);

                        if (ignore.FoundIgnoreInTarget)
                            ignoredCropSource.Add(trgItem);
                    }

                    if (ignore.ShouldMarkAsNoError)
                    {
                        ignoredNoErrorDetected = true;
                        autoIgnoredMatch = autoIgnoredMatch ?? ignore.MatchedRuleName;
                    }
                }
            }
            foreach (var ignored in ignoredCrop)
            {
                cropSource.Remove(ignored);
            }

            foreach (var ignored in ignoredCropSource)
            {
                cropTarget.Remove(ignored);   
            }

            // Each remaining range becomes its own error with an empty opposite side. The
            // auto-ignore rule name, if any, is applied to all of them.
            var errors = crop
              .Select(er => CreateCommonError(unit, kind, new List<SegmentRange> { er }, new List<SegmentRange>(), isForward))
              .ToList();

            if (ignoredNoErrorDetected)
            {
                foreach(var error in errors)
                {
                    error.SetAutoIgnored(autoIgnoredMatch);
                }
            }

            return errors;
        }

        private const string MixedCaseLatin = "[A-Z]*[a-z]+[A-Z]+[a-zA-Z]*";
        private const string UpperCaseLatin = "[A-Z]{2,}";
        private const string DigitsHyphenLetters = @"[0-9]+-[a-zA-Z]+";
        private const string MeasurementUnits = @"(k(V|Hz|Wh))|(m(L|Ah|M))|hPa";
        private const string EnglishOrdinal = @"([0-9]*1[1-3]th|([0-9]*[02-9])?(1st|2nd|3rd)|[0-9]*[04-9]th)[\w-]*";

        /// <summary>
        /// Collects source tokens that contain both a letter and a digit, after rejoining them
        /// across hyphens and underscores, then counts their whole-word occurrences in both texts.
        /// Unlike the list check, tokenization here uses the view's language and does not ignore
        /// space types.
        /// </summary>
        private List<SegmentRangeMatch> FindMixedLettersDigits(ISegmentView sourceView, ISegmentView targetView)
        {
            var srcTokens = MergeTokens(
                    _tokenizationService.Tokenize(sourceView.SegmentLanguage, sourceView.Text, false)
                    .Select(t => t.Text).ToList())
                .Where(w => w.Any(char.IsLetter) && w.Any(char.IsDigit)).ToList();

            if (!srcTokens.Any())
            {
                return new List<SegmentRangeMatch>();
            }

            var sourceMatches = srcTokens
                .SelectMany(token => RegexUtils.Text.GetWholeWordRegex(token).Matches(sourceView.Text).OfType<Match>()
                    .Where(m => m.Length > 0))
                .ToList();

            var targetMatches = srcTokens
                .SelectMany(token => RegexUtils.Text.GetWholeWordRegex(token).Matches(targetView.Text).OfType<Match>().Where(m => m.Length > 0)).ToList();

            // Only the totals are compared. If source "A1 and A1" yields the token "A1" twice and
            // the target is "A1", there are 4 source matches against 2 target matches. The counts
            // differ, but every source value also appears in the target, so the filter below still
            // returns nothing.
            if (targetMatches.Count == sourceMatches.Count)
            {
                return new List<SegmentRangeMatch>();
            }

            var targetUntranslatbles = targetMatches.Select(tm => tm.Value);

            //eliminate not target matches
            return sourceMatches
                .Where(sm => targetUntranslatbles.Contains(sm.Value) == false)
                .Select(m => new SegmentRangeMatch(sourceView.GetRange(m.Index, m.Length), m.Value))
                .ToList();
        }

        /// <summary>
        /// Glues each standalone "-" or "_" token, plus the token after it, onto the previous
        /// merged token, so ["ab", "-", "12", "x"] becomes ["ab-12", "x"]. A leading separator
        /// starts a new token ("-5"), and a trailing one is appended alone ("ab-"). A list without
        /// separator tokens is returned as the same instance.
        /// </summary>
        private static List<string> MergeTokens(List<string> tokens)
        {
            if (!tokens.Contains(Hypen) && !tokens.Contains(Underscore))
            {
                return tokens;
            }

            var newTokens = new List<string>();
            for (var i = 0; i < tokens.Count; i++)
            {
                if (tokens[i] == Hypen || tokens[i] == Underscore)
                {
                    var nextToken = i < tokens.Count - 1 ? tokens[i + 1] : string.Empty;
                    if (newTokens.Any())
                    {
                        newTokens[newTokens.Count - 1] += $"{tokens[i]}{nextToken}";
                    }
                    else
                    {
                        newTokens.Add($"{tokens[i]}{nextToken}");
                    }
                    // Skips the token already consumed as nextToken.
                    i++;
                }
                else
                {
                    newTokens.Add(tokens[i]);
                }
            }

            return newTokens;
        }

        /// <summary>
        /// Callers pass ranges relative to the direction. In reverse the lists are swapped back, so
        /// the error's sources are ranges in the unit's source and its targets are ranges in the
        /// unit's target.
        /// </summary>
        protected CommonError CreateCommonError(ITranslationUnit unit, Core.Checking.Errors.CheckErrorKind kind, List<SegmentRange> sources, List<SegmentRange> targets, bool isForward)
        {
            var newSources = isForward ? sources : targets;
            var newTargets = isForward ? targets : sources;
            return CheckErrorFactory.CreateCommon(kind, unit, newSources, newTargets);
        }
    }
}
