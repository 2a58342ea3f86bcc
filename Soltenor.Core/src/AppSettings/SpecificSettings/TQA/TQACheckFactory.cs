/*
 * Defines the fixed catalogue of quality-check groups. Each group pairs a title taken from a
 * resource class with an array of the CheckErrorKind values it covers. The one method returns
 * thirteen groups: omissions, untranslatables, blacklist, casing, punctuation and spacing, quotes,
 * measurement, tags, numbers, miscellaneous, consistency, terminology, and a last group that joins
 * spelling with grammar. Nothing is cached, and the order of groups and of kinds inside each group
 * is exactly the order written here.
 */
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Resources;

namespace Soltenor.Core.AppSettings.SpecificSettings.TQA
{
    /// <summary>
    /// The class keeps no state, so it needs no setup before use. To add an error kind, put it in
    /// the array of the matching group; to add a group, add a TQACheck with a title and its kinds.
    /// Each kind appears in only one group at present, so adding a kind to a second group would
    /// list it under two titles in the returned array.
    /// </summary>
    public static class TQACheckFactory
    {
        /// <summary>
        /// The method is expression-bodied, so each call evaluates the array initializer again and
        /// returns a fresh array of fresh TQACheck objects. Callers may change titles or kind
        /// arrays without affecting later calls. Resource titles are read at call time, so they
        /// hold whatever the resource properties return then. Group sizes as written are 4, 3, 1,
        /// 3, 21, 3, 6, 8, 8, 9, 2, 5 and 2, for 75 kinds in total.
        /// </summary>
        public static TQACheck[] CreateTQAChecks() => new[]
        {
            new TQACheck
            {
                // The first ten groups take their titles from Common and their kinds from
                // ErrorKind.Formal. The last three take titles from the Consistency, Terminology
                // and Spelling resource classes, with kinds from ErrorKind.Consistency,
                // ErrorKind.Terminology, and both ErrorKind.Spelling and ErrorKind.Grammar. The
                // punctuation-and-spacing group holds both punctuation and sign spacing kinds, so
                // sign checks have no group of their own. Every array declares CheckErrorKind as
                // its element type, so each listed member must convert to that type.
                CheckGroup = Common.TiOmissionsHeader,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Omissions.EmptyTargetSegment,
                    ErrorKind.Formal.Omissions.TargetIdenticalToSource,
                    ErrorKind.Formal.Omissions.PartiallyTranslatedSegment,
                    ErrorKind.Formal.Omissions.DifferentNumberOfSentences,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiUntranslatables,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Untranslatables.DifferentNumberOfUntranslatables,
                    ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound,
                    ErrorKind.Formal.Untranslatables.ReverseUntranslatableNotFound,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiBlacklist,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Blacklist.ForbiddenWordFound,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiCasing,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.LetterCase.DifferentCapitalization,
                    ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase,
                    ErrorKind.Formal.LetterCase.IncorrectCase,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiPunctuationAndSpacing,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession,
                    ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInSource,
                    ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInTarget,
                    ErrorKind.Formal.Punctuations.NotEqualPunctuationCharacters,
                    ErrorKind.Formal.Punctuations.WrongEndPunctuation,
                    ErrorKind.Formal.Punctuations.MultiplePunctuations,
                    ErrorKind.Formal.Punctuations.IncorrectSpaceAfterPunctuation,
                    ErrorKind.Formal.Punctuations.IncorrectSpaceBeforePunctuation,
                    ErrorKind.Formal.Punctuations.MissingSpaceAfterPunctuation,
                    ErrorKind.Formal.Punctuations.MissingSpaceBeforePunctuation,
                    ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterPunctuation,
                    ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforePunctuation,
                    ErrorKind.Formal.Punctuations.IncorrectSpaceAfterSign,
                    ErrorKind.Formal.Punctuations.IncorrectSpaceBeforeSign,
                    ErrorKind.Formal.Punctuations.MissingSpaceAfterSign,
                    ErrorKind.Formal.Punctuations.MissingSpaceBeforeSign,
                    ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterSign,
                    ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforeSign,
                    ErrorKind.Formal.Punctuations.LeadingSpaces,
                    ErrorKind.Formal.Punctuations.TrailingSpaces,
                    ErrorKind.Formal.Punctuations.UnmatchedBracket,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiQuotes,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.QuotesAndApostrophes.InvalidQuotationMark,
                    ErrorKind.Formal.QuotesAndApostrophes.UnmatchedQuotationMark,
                    ErrorKind.Formal.QuotesAndApostrophes.InvalidApostrophSign,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiMeasurement,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Measurement.AngularDegreeSign,
                    ErrorKind.Formal.Measurement.IncorrectSpaceBetweenDegreeAndThermalScale,
                    ErrorKind.Formal.Measurement.IncorrectUsingDegreeSign,
                    ErrorKind.Formal.Measurement.UsedNonLatinSignForCelsius,
                    ErrorKind.Formal.Measurement.IncorrectSpaceBeforeMeasurementUnit,
                    ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiTags,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Tags.DifferentTags,
                    ErrorKind.Formal.Tags.MustNotBeSpaceAfterStartTag,
                    ErrorKind.Formal.Tags.MustNotBeSpaceBeforeEndTag,
                    ErrorKind.Formal.Tags.RequiredSpaceAfterEndTag,
                    ErrorKind.Formal.Tags.RequiredSpaceBeforeStartTag,
                    ErrorKind.Formal.Tags.InconsistentSpacesAroundTags,
                    ErrorKind.Formal.Tags.DifferentEntities,
                    ErrorKind.Formal.Tags.TagOrder,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiNumbers,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Numbers.InconsistentNumbersInSourceAndTarget,
                    ErrorKind.Formal.Numbers.InvalidNumberFormatting,
                    ErrorKind.Formal.Numbers.SpaceBetweenNumbersAndText,
                    ErrorKind.Formal.Numbers.DifferentNumberSignsAmount,
                    ErrorKind.Formal.Numbers.PossibleIncorrectNumberSign,
                    ErrorKind.Formal.Numbers.InvalidNumberRange,
                    ErrorKind.Formal.Numbers.DifferentAmountOfSameSigns,
                    ErrorKind.Formal.Numbers.InconsistentOrderOfNumbers,
                }
            },
            new TQACheck
            {
                CheckGroup = Common.TiMiscellaneous,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Formal.Miscellaneous.UnexpectedCharacters,
                    ErrorKind.Formal.Miscellaneous.RepeatedWords,
                    ErrorKind.Formal.Miscellaneous.MixedLatinAndCyrillicCharacters,
                    ErrorKind.Formal.Miscellaneous.LimitedSegmentLength,
                    ErrorKind.Formal.Miscellaneous.InconsistentUrls,
                    ErrorKind.Formal.Miscellaneous.InconsistentLockedContent,
                    ErrorKind.Formal.Miscellaneous.InconsistentOrderOfLockedContent,
                    ErrorKind.Formal.Miscellaneous.TargetSegmentGreaterThanSource,
                    ErrorKind.Formal.Miscellaneous.TargetSegmentLessThanSource,
                }
            },
            new TQACheck
            {
                CheckGroup = Resources.Consistency.ConsistencyMainWindowHeader,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Consistency.TargetInconsistency,
                    ErrorKind.Consistency.SourceInconsistency
                }
            },
            new TQACheck
            {
                CheckGroup = Resources.Terminology.TerminologySettingsTabHeader,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Terminology.CorrectTranslationNotFound,
                    ErrorKind.Terminology.NotEnoughCorrectTranslations,
                    ErrorKind.Terminology.TermShouldBeInSameTags,
                    ErrorKind.Terminology.NoTerminologyInSource,
                    ErrorKind.Terminology.ForbiddenTranslationFound
                }
            },
            new TQACheck
            {
                CheckGroup = Resources.Spelling.SpellingSettings,
                ErrorKinds = new CheckErrorKind[]
                {
                    ErrorKind.Spelling.SpellingKind,
                    ErrorKind.Grammar.GrammarKind
                }
            }
        };
    }
}
