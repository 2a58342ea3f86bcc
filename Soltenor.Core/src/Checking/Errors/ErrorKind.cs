/*
 * Catalogs the kinds of check error as CheckErrorKind values, each built from a title in
 * ErrorKindTitles and a literal Guid. Nested classes group them into grammar, consistency,
 * spelling, terminology and formal categories, and the formal category is split again into
 * subcategories. Most kinds are static fields created when their nested class first initializes,
 * so their title is read once at that moment. The segment-length kinds in Miscellaneous are
 * instead built by methods on every call, with a number formatted into the title. Those length
 * kinds share Guids: the "less" variants use one Guid and the "greater" variants another, so only
 * their titles tell them apart.
 */
using System;
using Soltenor.Core.Resources;

namespace Soltenor.Core.Checking.Errors
{
  /// <summary>
  /// Holds no state of its own. Callers reach a kind by its category path, for example
  /// ErrorKind.Formal.Numbers.InvalidNumberRange, and the nesting serves only for naming.
  /// </summary>
  public static class ErrorKind
  {
    public static class Grammar
    {
      /// <summary>
      /// The first argument is the title and the second the identifier; both are fixed once this
      /// field is initialized, and GrammarKind is the only kind in this category.
      /// </summary>
      public static readonly CheckErrorKind GrammarKind = new CheckErrorKind(ErrorKindTitles.GrammarError, 
        new Guid("5CF58033-887A-4D59-A1CB-5315BD0D2841"));
    }

    /// <summary>
    /// Target and source inconsistencies are separate kinds with distinct Guids, so each direction
    /// is reported under its own kind.
    /// </summary>
    public static class Consistency
    {
      public static readonly CheckErrorKind TargetInconsistency = new CheckErrorKind(ErrorKindTitles.TargetInconsistency, 
        new Guid("AD4B2C4B-C86A-4187-B6C9-04BD333325E6"));
      public static readonly CheckErrorKind SourceInconsistency = new CheckErrorKind(ErrorKindTitles.SourceInconsistency, 
        new Guid("16CC8623-944F-4606-B925-0F897ACFFF55"));
    }

    public static class Spelling
    {
      /// <summary>
      /// Like GrammarKind, this field carries a Kind suffix because C# forbids a member with the
      /// same name as its enclosing class.
      /// </summary>
      public static readonly CheckErrorKind SpellingKind = new CheckErrorKind(ErrorKindTitles.SpellingError, 
        new Guid("388D039E-D545-459F-90FE-E868A8D7FE85"));
    }

    /// <summary>
    /// Five terminology kinds: a correct translation not found or found too few times, a term
    /// outside the same tags, a forbidden translation found, and no terminology in the source.
    /// </summary>
    public static class Terminology
    {
      public static readonly CheckErrorKind CorrectTranslationNotFound = new CheckErrorKind(ErrorKindTitles.CorrectTranslationNotFound, 
        new Guid("3DE344A2-50BA-49EA-9B7A-CFF1919E71F9"));
      public static readonly CheckErrorKind NotEnoughCorrectTranslations = new CheckErrorKind(ErrorKindTitles.NotEnoughCorrectTranslations, 
        new Guid("C54D2D01-6A1A-4736-AF78-A8C65C265C29"));
      public static readonly CheckErrorKind TermShouldBeInSameTags = new CheckErrorKind(ErrorKindTitles.TermShouldBeInSameTags, 
        new Guid("77483A48-A79D-45AE-B07D-C3917F50C4F4"));
      public static readonly CheckErrorKind ForbiddenTranslationFound = new CheckErrorKind(ErrorKindTitles.ForbiddenTranslationFound, 
        new Guid("961732E9-CC6A-46DC-929D-891885BDE418"));
      public static readonly CheckErrorKind NoTerminologyInSource = new CheckErrorKind(ErrorKindTitles.NoTerminologyInSource, 
        new Guid("AF6C7130-D21B-42AB-AACA-5320515CB706"));
    }

    /// <summary>
    /// Groups the formal kinds into nested subcategories; no kind sits directly on Formal itself.
    /// </summary>
    public static class Formal
    {
      /// <summary>
      /// Three kinds with separate Guids: two named by direction and one for a mismatch in count.
      /// </summary>
      public static class Untranslatables
      {
        public static readonly CheckErrorKind ForwardUntranslatableNotFound = new CheckErrorKind
          (ErrorKindTitles.ForwardUntranslatableNotFound, new Guid("DFBA097A-B019-4016-BC2A-11E2BEF175B5"));
        public static readonly CheckErrorKind ReverseUntranslatableNotFound = new CheckErrorKind
          (ErrorKindTitles.ReverseUntranslatableNotFound, new Guid("0DB0CC9A-58EC-47AA-B585-DA475FE1F0E4"));
        public static readonly CheckErrorKind DifferentNumberOfUntranslatables = new CheckErrorKind
          (ErrorKindTitles.DifferentNumberOfUntranslatables, new Guid("211D43D2-CCA5-44E3-995F-EC322DA03CA3"));
      }

      /// <summary>
      /// Holds a single kind, for a forbidden word being found.
      /// </summary>
      public static class Blacklist
      {
        public static readonly CheckErrorKind ForbiddenWordFound = new CheckErrorKind(ErrorKindTitles.ForbiddenWordFound,
          new Guid("BBACB59F-5BF9-449E-B108-5D2D2F1F8244"));
      }

      /// <summary>
      /// Three letter-case kinds; IncorrectCase takes its title from IncorrectLetterCase, so the
      /// field name and the resource name differ.
      /// </summary>
      public static class LetterCase
      {
        public static readonly CheckErrorKind DifferentCapitalization = new CheckErrorKind(ErrorKindTitles.DifferentCapitalization, 
          new Guid("A21D3B9E-3BF9-4416-9314-60724B2C1267"));
        public static readonly CheckErrorKind IncorrectCase = new CheckErrorKind(ErrorKindTitles.IncorrectLetterCase, 
          new Guid("222B1DC2-10D6-4269-B549-0062367388B6"));
        public static readonly CheckErrorKind UppercaseCharacterAfterLowercase = new CheckErrorKind(ErrorKindTitles.UppercaseCharacterAfterLowercase, 
          new Guid("0C26207F-C7A0-4CAF-84A9-AD909016B955"));
      }

      /// <summary>
      /// Degree-sign, Celsius-sign and unit-spacing kinds. UsedNonLatinSignForCelsius reads the
      /// UsedNotLatinSignForCelsius title and IncorrectUsingDegreeSign reads
      /// IncorrectUseDegreeSign, so search by both names when renaming either one.
      /// </summary>
      public static class Measurement
      {
        public static readonly CheckErrorKind IncorrectSpaceBetweenDegreeAndThermalScale = new CheckErrorKind
          (ErrorKindTitles.IncorrectSpaceBetweenDegreeAndThermalScale, new Guid("0F649D80-5F1F-41EE-A0A8-B1D307494ACF"));
        public static readonly CheckErrorKind IncorrectUsingSpaceWithDegreeSign = new CheckErrorKind(ErrorKindTitles.IncorrectUsingSpaceWithDegreeSign, 
          new Guid("3D2F9F82-72BD-4F91-83FE-CD7BCD3D9A3D"));
        public static readonly CheckErrorKind UsedNonLatinSignForCelsius = new CheckErrorKind(ErrorKindTitles.UsedNotLatinSignForCelsius,
          new Guid("F9BEF6BB-E58C-4EC0-8A71-02B18B612E25"));
        public static readonly CheckErrorKind IncorrectUsingDegreeSign = new CheckErrorKind(ErrorKindTitles.IncorrectUseDegreeSign,
          new Guid("8FB12E0D-7372-4577-912B-5382C5577FF5"));
        public static readonly CheckErrorKind AngularDegreeSign = new CheckErrorKind(ErrorKindTitles.AngularDegreeSign,
          new Guid("008994D4-3752-47B1-ABE7-B33CEFC18971"));
        public static readonly CheckErrorKind InconsistentMeasurementUnits = new CheckErrorKind
          (ErrorKindTitles.InconsistentMeasurementUnits, new Guid("81FF89F0-E7D2-4551-802E-24D75BFF1CC0"));
        public static readonly CheckErrorKind IncorrectSpaceBeforeMeasurementUnit = new CheckErrorKind
        (ErrorKindTitles.IncorrectSpaceBeforeMeasurementUnit, new Guid("DDA5DA2A-696C-4098-9D31-850C22062A38"));
      }

      /// <summary>
      /// Mixes factory methods for length comparisons with fixed kinds for URLs, locked content,
      /// mixed scripts, repeated words, length limits and unexpected characters.
      /// </summary>
      public static class Miscellaneous
      {
        /// <summary>
        /// Builds a new kind on every call: string.Format puts percent into the
        /// TargetSegmentLessByPercent title, so percent 20 yields that title with 20 at its format
        /// item. The Guid matches GetTargetSegmentLessByThresholdCheckErrorKind and
        /// TargetSegmentLessThanSource, so these three "less" kinds differ only by title. A title
        /// that holds a format item above {0} would make string.Format throw FormatException.
        /// </summary>
        public static CheckErrorKind GetTargetSegmentLessByPercentCheckErrorKind(int percent)
        {
          return new CheckErrorKind(string.Format(ErrorKindTitles.TargetSegmentLessByPercent, percent),
            new Guid("EF402569-8C83-45B8-9378-225B9F92A2CC"));
        }

        /// <summary>
        /// Follows the same pattern as the percent variant but formats threshold into its own
        /// title; threshold 50 gives that title with 50 inserted, under the shared "less" Guid.
        /// </summary>
        public static CheckErrorKind GetTargetSegmentLessByThresholdCheckErrorKind(int threshold)
        {
          return new CheckErrorKind(string.Format(ErrorKindTitles.TargetSegmentLessByThreshold, threshold),
            new Guid("EF402569-8C83-45B8-9378-225B9F92A2CC"));
        }

        /// <summary>
        /// Greater-than counterpart of the percent method: it builds a fresh kind on each call,
        /// formats percent into the title, and shares its Guid with the greater threshold method
        /// and with TargetSegmentGreaterThanSource.
        /// </summary>
        public static CheckErrorKind GetTargetSegmentGreaterByPercentCheckErrorKind(int percent)
        {
          return new CheckErrorKind(string.Format(ErrorKindTitles.TargetSegmentGreaterByPercent, percent),
            new Guid("09DF8058-2C7F-41FE-985D-4EB3414D6682"));
        }

        /// <summary>
        /// Formats threshold into the greater-by-threshold title under the shared "greater" Guid,
        /// so two different thresholds give two distinct titles but the same identifier.
        /// </summary>
        public static CheckErrorKind GetTargetSegmentGreaterByThresholdCheckErrorKind(int threshold)
        {
          return new CheckErrorKind(string.Format(ErrorKindTitles.TargetSegmentGreaterByThreshold, threshold),
            new Guid("09DF8058-2C7F-41FE-985D-4EB3414D6682"));
        }

        /// <summary>
        /// Fixed version of the "greater" kind with no number in its title. It is created once when
        /// Miscellaneous initializes, unlike the factory results, yet carries the same Guid as they
        /// do.
        /// </summary>
        public static CheckErrorKind TargetSegmentGreaterThanSource = new CheckErrorKind(ErrorKindTitles.TargetSegmentGreaterThanSource,
          new Guid("09DF8058-2C7F-41FE-985D-4EB3414D6682"));
        /// <summary>
        /// Fixed counterpart for shorter targets, sharing the "less" Guid with both Less factory
        /// methods.
        /// </summary>
        public static CheckErrorKind TargetSegmentLessThanSource = new CheckErrorKind(ErrorKindTitles.TargetSegmentLessThanSource,
          new Guid("EF402569-8C83-45B8-9378-225B9F92A2CC"));

        /// <summary>
        /// From here on, each Miscellaneous kind has a Guid of its own.
        /// </summary>
        public static readonly CheckErrorKind InconsistentUrls = new CheckErrorKind(ErrorKindTitles.InconsistentUrls,
          new Guid("07EE3F37-2D4B-44F5-B584-2D64EEB937BD"));
        public static readonly CheckErrorKind InconsistentLockedContent = new CheckErrorKind(ErrorKindTitles.InconsistentLockedContent, 
          new Guid("0A000470-1E8E-475B-8A30-641025BBAE0E"));
        public static readonly CheckErrorKind InconsistentOrderOfLockedContent = new CheckErrorKind(ErrorKindTitles.InconsistentOrderOfLockedContent,
          new Guid("729EE860-1B3B-4CAF-AA3D-19AF7B607E14"));
        public static readonly CheckErrorKind MixedLatinAndCyrillicCharacters = new CheckErrorKind(ErrorKindTitles.MixedLatinAndCyrillicCharacters, 
          new Guid("4CE10DC1-A164-4ACD-AA42-D7F4B5BF3E82"));
        /// <summary>
        /// The field name is plural while its title key, RepeatedWord, is singular.
        /// </summary>
        public static readonly CheckErrorKind RepeatedWords = new CheckErrorKind(ErrorKindTitles.RepeatedWord,
          new Guid("7B3E09AA-BBAA-41A8-9FB8-91ECB319D98F"));
        /// <summary>
        /// A fixed kind whose title has no number in it, unlike the percent and threshold factories
        /// above.
        /// </summary>
        public static readonly CheckErrorKind LimitedSegmentLength = new CheckErrorKind(ErrorKindTitles.LimitedSegmentLength,
          new Guid("CAA72CB8-4110-438E-8E00-FE9101BF5C7C"));
        public static readonly CheckErrorKind UnexpectedCharacters = new CheckErrorKind(ErrorKindTitles.UnexpectedCharacters,
          new Guid("B4583DB3-5863-4135-A98A-7562898CF157"));

      }

      /// <summary>
      /// Number kinds cover spacing, formatting, ranges, number signs and math signs. The last two
      /// fields read the WrongMathSignsOrder and DifferentAmountOfMathSigns titles under shorter
      /// field names.
      /// </summary>
      public static class Numbers
      {
        public static readonly CheckErrorKind SpaceBetweenNumbersAndText = new CheckErrorKind(ErrorKindTitles.SpaceBetweenNumbersAndText, 
          new Guid("EC8429B2-2F4B-4BE6-B3F3-15208AC6F672"));
        public static readonly CheckErrorKind InvalidNumberFormatting = new CheckErrorKind(ErrorKindTitles.InvalidNumberFormatting, 
          new Guid("16EED252-49A2-4FE1-A0FC-D7618FA5C5C4"));
        public static readonly CheckErrorKind InvalidNumberRange = new CheckErrorKind(ErrorKindTitles.InvalidNumberRange, 
          new Guid("94DD013A-ED83-4141-B97A-48AD9765B83E"));
        public static readonly CheckErrorKind PossibleIncorrectNumberSign = new CheckErrorKind(ErrorKindTitles.PossibleIncorrectNumberSign, 
          new Guid("5FD559B6-FC93-473C-9ACB-72C0BB35436F"));
        public static readonly CheckErrorKind IncorrectNumberSignSpaces = new CheckErrorKind(ErrorKindTitles.IncorrectNumberSignSpaces,
          new Guid("FC863C8D-5CA9-4A7F-8C66-FF51BB1611B6"));
        public static readonly CheckErrorKind DifferentNumberSignsAmount = new CheckErrorKind(ErrorKindTitles.DifferentNumberSignsAmount, 
          new Guid("37B6E7CB-6B7E-49AE-99A7-522FBB49CF01"));
        public static readonly CheckErrorKind InconsistentNumbersInSourceAndTarget = new CheckErrorKind
          (ErrorKindTitles.InconsistentNumbersInSourceAndTarget, new Guid("E7FACAFE-083B-4BD8-BF85-672A6236BE00"));
        public static readonly CheckErrorKind InconsistentOrderOfNumbers = new CheckErrorKind(ErrorKindTitles.InconsistentOrderOfNumbers, 
          new Guid("95701C13-06C8-4304-8943-778A6A35FBD1"));
        public static readonly CheckErrorKind WrongSignsOrder = new CheckErrorKind(ErrorKindTitles.WrongMathSignsOrder,
          new Guid("075435A0-1B5A-4B65-84A4-A08354B5A844"));
        public static readonly CheckErrorKind DifferentAmountOfSameSigns = new CheckErrorKind(ErrorKindTitles.DifferentAmountOfMathSigns,
          new Guid("8D4FEAE9-E56D-491F-88F3-18B8A16CAA75"));
      }

      /// <summary>
      /// Omission kinds for a mismatch in the number of sentences, an empty or partly translated
      /// target, and a target identical to the source.
      /// </summary>
      public static class Omissions
      {
        public static readonly CheckErrorKind DifferentNumberOfSentences = new CheckErrorKind(ErrorKindTitles.DifferentNumberOfSentences, 
          new Guid("20E7186C-089F-42F4-982C-3ADED59F0C60"));
        public static readonly CheckErrorKind EmptyTargetSegment = new CheckErrorKind(ErrorKindTitles.EmptyTargetSegment, 
          new Guid("1FCCE10A-4ECA-4BE1-93DE-110FBBE9D4D7"));
        public static readonly CheckErrorKind PartiallyTranslatedSegment = new CheckErrorKind(ErrorKindTitles.PartiallyTranslatedSegment, 
          new Guid("C32E5CFF-5EEB-448B-81FE-62486C86D270"));
        public static readonly CheckErrorKind TargetIdenticalToSource = new CheckErrorKind(ErrorKindTitles.TargetIdenticalToSource,
          new Guid("6147511B-5EE2-4159-BC78-92CB33895501"));
      }

      /// <summary>
      /// Unlike its siblings, this nested class is not declared static, but it holds only static
      /// fields, so it is used the same way through ErrorKind.Formal.Punctuations.
      /// </summary>
      public class Punctuations
      {
        public static readonly CheckErrorKind UnmatchedBracket = new CheckErrorKind(ErrorKindTitles.UnmatchedBracket, 
          new Guid("0CB44EEA-8B65-4650-BB73-560DD08F7AD1"));
        /// <summary>
        /// MultiplePunctuations reads the DoublePunctuation title.
        /// </summary>
        public static readonly CheckErrorKind MultiplePunctuations = new CheckErrorKind(ErrorKindTitles.DoublePunctuation, 
          new Guid("8125821B-C2D7-446A-9EF3-AC87E218BEBE"));
        public static readonly CheckErrorKind NotEqualPunctuationCharacters = new CheckErrorKind(ErrorKindTitles.NotEqualPunctuationCharacters, 
          new Guid("084719BB-6B66-4B4C-BCBD-91D025DEE3CD"));
        public static readonly CheckErrorKind WrongEndPunctuation = new CheckErrorKind(ErrorKindTitles.WrongEndPunctuation, 
          new Guid("6C18D716-E178-41D4-B5DC-6D34031CC73F"));
        /// <summary>
        /// Missing end punctuation is split by side, with one kind for the target and one for the
        /// source.
        /// </summary>
        public static readonly CheckErrorKind MissingEndPunctuationCharactersInTarget = new CheckErrorKind
          (ErrorKindTitles.MissingEndPunctuationCharactersInTarget, new Guid("DBC2E7B8-94BC-45E0-9C38-BF6AFA2DFB8F"));
        public static readonly CheckErrorKind MissingEndPunctuationCharactersInSource = new CheckErrorKind
          (ErrorKindTitles.MissingEndPunctuationCharactersInSource, new Guid("9886464C-115E-45DD-BE0A-79413DDD8E31"));
        public static readonly CheckErrorKind MultipleSpacingInSuccession = new CheckErrorKind(ErrorKindTitles.MultipleSpacingInSuccession, 
          new Guid("C2C7F01F-9874-477E-99F7-782F15386D60"));
        /// <summary>
        /// Spacing kinds around punctuation come in before/after pairs for a missing space, an
        /// incorrect space and a required hard space, six kinds in all.
        /// </summary>
        public static readonly CheckErrorKind MissingSpaceAfterPunctuation = new CheckErrorKind(ErrorKindTitles.MissingSpaceAfterPunctuation,
          new Guid("A9F5B640-700D-497B-9B3A-A075115E08CA"));
        public static readonly CheckErrorKind MissingSpaceBeforePunctuation = new CheckErrorKind(ErrorKindTitles.MissingSpaceBeforePunctuation, 
          new Guid("864B3F9C-8C61-4493-A877-873C42ABDA44"));
        public static readonly CheckErrorKind IncorrectSpaceBeforePunctuation = new CheckErrorKind(ErrorKindTitles.IncorrectSpaceBeforePunctuation, 
          new Guid("A368FFCF-6948-44A8-82A0-7ACCEEFD808F"));
        public static readonly CheckErrorKind IncorrectSpaceAfterPunctuation = new CheckErrorKind(ErrorKindTitles.IncorrectSpaceAfterPunctuation, 
          new Guid("61BFE6FD-9BA5-49E4-81AE-BD672F3C59B5"));
        public static readonly CheckErrorKind RequiredHardSpaceBeforePunctuation = new CheckErrorKind(ErrorKindTitles.RequiredHardSpaceBeforePunctuation, 
          new Guid("639F1C39-97D0-4199-B52E-4AD878776839"));
        public static readonly CheckErrorKind RequiredHardSpaceAfterPunctuation = new CheckErrorKind(ErrorKindTitles.RequiredHardSpaceAfterPunctuation, 
          new Guid("AF1FA24D-425E-4F8E-82A2-C6BDDAF5F72C"));

        /// <summary>
        /// The same six before/after combinations are repeated for signs rather than punctuation,
        /// each with its own Guid.
        /// </summary>
        public static readonly CheckErrorKind MissingSpaceBeforeSign = new CheckErrorKind(ErrorKindTitles.MissingSpaceBeforeSign,
          new Guid("32B64756-A9DF-4EBE-923C-4D2B3D6FD6BD"));
        public static readonly CheckErrorKind MissingSpaceAfterSign = new CheckErrorKind(ErrorKindTitles.MissingSpaceAfterSign,
          new Guid("C2563A89-4BB3-462A-813E-1E567AED5518"));
        public static readonly CheckErrorKind IncorrectSpaceBeforeSign = new CheckErrorKind(ErrorKindTitles.IncorrectSpaceBeforeSign,
          new Guid("C86DA937-12FE-44B4-AE80-CB6401CE53B6"));
        public static readonly CheckErrorKind IncorrectSpaceAfterSign = new CheckErrorKind(ErrorKindTitles.IncorrectSpaceAfterSign,
          new Guid("205049D9-565B-4EFC-A2FD-FAE724F5220D"));
        public static readonly CheckErrorKind RequiredHardSpaceBeforeSign = new CheckErrorKind(ErrorKindTitles.RequiredHardSpaceBeforeSign,
          new Guid("45CFE311-364B-46BB-A018-0DC6D16DCB3F"));
        public static readonly CheckErrorKind RequiredHardSpaceAfterSign = new CheckErrorKind(ErrorKindTitles.RequiredHardSpaceAfterSign,
          new Guid("FD926916-048E-4B94-BBF1-7619B2C4A2AD"));

        /// <summary>
        /// Leading and trailing space kinds are grouped here with the punctuation kinds.
        /// </summary>
        public static readonly CheckErrorKind LeadingSpaces = new CheckErrorKind(ErrorKindTitles.LeadingSpaces, 
          new Guid("163F711F-0C2E-4E61-9915-682160577595"));
        public static readonly CheckErrorKind TrailingSpaces = new CheckErrorKind(ErrorKindTitles.TrailingSpaces,
          new Guid("33F803D8-FD3B-4179-8C12-EB3582567CFB"));
      }

      /// <summary>
      /// Three kinds: an invalid quotation mark, an unmatched quotation mark, and an invalid
      /// apostrophe sign.
      /// </summary>
      public static class QuotesAndApostrophes
      {
        public static readonly CheckErrorKind InvalidQuotationMark = new CheckErrorKind(ErrorKindTitles.InvalidQuotationMark, 
          new Guid("31C30763-4056-402F-A29C-FAC3E383A31E"));
        public static readonly CheckErrorKind UnmatchedQuotationMark = new CheckErrorKind(ErrorKindTitles.UnmatchedQuotationMark, 
          new Guid("25F795F7-B732-4BE9-855B-47690AD86A7D"));
        public static readonly CheckErrorKind InvalidApostrophSign = new CheckErrorKind(ErrorKindTitles.InvalidApostrophSign, 
          new Guid("95BA4F72-232B-4081-9524-3B8D336578D7"));
      }

      /// <summary>
      /// Tag kinds: differing entities or tags, an inconsistent or unmatched tag, tag order, and
      /// spacing around start and end tags.
      /// </summary>
      public static class Tags
      {
        public static readonly CheckErrorKind DifferentEntities = new CheckErrorKind(ErrorKindTitles.DifferentEntities, 
          new Guid("C88A3CEB-164C-4B16-9182-912CE4A18122"));
        public static readonly CheckErrorKind DifferentTags = new CheckErrorKind(ErrorKindTitles.DifferentTags, 
          new Guid("A67E2642-95DF-4137-AFC4-26769E9B28E6"));
        public static readonly CheckErrorKind InconsistentTag = new CheckErrorKind(ErrorKindTitles.InconsistentTag, 
          new Guid("D3A0584D-6A70-49CF-8C17-63AE2C78AC4B"));
        public static readonly CheckErrorKind UnmatchedOpeningTag = new CheckErrorKind(ErrorKindTitles.UnmatchedOpeningTag, 
          new Guid("8ABA9FBB-F477-4D68-BE30-8DEE288F567A"));
        public static readonly CheckErrorKind TagOrder = new CheckErrorKind(ErrorKindTitles.TagOrder, 
          new Guid("260CA21D-1F4E-4214-87FD-43D415F0BE3A"));
        /// <summary>
        /// Required spaces apply outside the tags, before a start tag and after an end tag, while
        /// the MustNotBe kinds cover the inner edges.
        /// </summary>
        public static readonly CheckErrorKind RequiredSpaceBeforeStartTag = new CheckErrorKind(ErrorKindTitles.RequiredSpaceBeforeStartTag, 
          new Guid("97417250-3059-40CF-8DDE-E75B4646E4F7"));
        public static readonly CheckErrorKind RequiredSpaceAfterEndTag = new CheckErrorKind(ErrorKindTitles.RequiredSpaceAfterEndTag, 
          new Guid("E60E1977-AF25-4DAF-AACE-2B06D9A2FEF5"));
        public static readonly CheckErrorKind MustNotBeSpaceAfterStartTag = new CheckErrorKind(ErrorKindTitles.MustNotBeSpaceAfterStartTag,
          new Guid("1AEC977D-0116-482B-80BE-629207F2E864"));
        public static readonly CheckErrorKind MustNotBeSpaceBeforeEndTag = new CheckErrorKind(ErrorKindTitles.MustNotBeSpaceBeforeEndTag, 
          new Guid("9F4AEC8E-35C3-47C7-80ED-E8E3247CF80F"));

        /// <summary>
        /// Stands apart from the four positional spacing kinds and covers inconsistent spacing
        /// around tags rather than one particular side.
        /// </summary>
        public static readonly CheckErrorKind InconsistentSpacesAroundTags = new CheckErrorKind(ErrorKindTitles.InconsistentSpacesAroundTags, 
          new Guid("95F0DA4F-25E4-4735-93F0-36EFC525B579"));
      }
    }
  }
}
