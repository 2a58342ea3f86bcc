/*
 * Aggregates ten formal-check groups into one composite settings object. Each child group is
 * created by its getter on first read, so serialization, deserialization with missing members and
 * any read of IsActivated all see a complete tree. The composite is activated when at least one
 * child reports activation. Assigning null to a child does no harm, because the next read builds a
 * fresh default group.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class FormalSettings : BaseCompositeSettings
    {
        private OmissionSettings _omissions;
        private UntranslatablesSettings _untranslatables;
        private BlacklistSettings _blacklist;
        private LetterCaseSettings _letterCase;
        private TagSettings _tags;
        private MiscellaneousSettings _miscellaneous;
        private NumbersSettings _numbers;
        private PunctuationSettings _punctuations;
        private QuotesApostrophesSettings _quotesApostrophes;
        private MeasurementSettings _measurements;


        /// <summary>
        /// This is a short-circuit OR, so evaluation stops at the first activated child and later
        /// child groups are not created by this check. Example: with only Tags on, Omissions,
        /// Untranslatables, Blacklist and LetterCase are evaluated, Tags returns true, and the
        /// remaining groups are skipped.
        /// </summary>
        public override bool IsActivated => Omissions.IsActivated ||
                                            Untranslatables.IsActivated ||
                                            Blacklist.IsActivated ||
                                            LetterCase.IsActivated ||
                                            Tags.IsActivated ||
                                            Miscellaneous.IsActivated ||
                                            Numbers.IsActivated ||
                                            Punctuations.IsActivated ||
                                            QuotesApostrophes.IsActivated ||
                                            Measurements.IsActivated;


        /// <summary>
        /// Each child's defaults come from that child's own getters, not from this class.
        /// </summary>
        [DataMember]
        public OmissionSettings Omissions { get => _omissions ?? (_omissions = new OmissionSettings()); set => _omissions = value; }


        [DataMember]
        public UntranslatablesSettings Untranslatables { get => _untranslatables ?? (_untranslatables = new UntranslatablesSettings()); set => _untranslatables = value; }


        [DataMember]
        public BlacklistSettings Blacklist { get => _blacklist ?? (_blacklist = new BlacklistSettings()); set => _blacklist = value; }


        [DataMember]
        public LetterCaseSettings LetterCase { get => _letterCase ?? (_letterCase = new LetterCaseSettings()); set => _letterCase = value; }


        [DataMember]
        public TagSettings Tags { get => _tags ?? (_tags = new TagSettings()); set => _tags = value; }


        [DataMember]
        public MiscellaneousSettings Miscellaneous { get => _miscellaneous ?? (_miscellaneous = new MiscellaneousSettings()); set => _miscellaneous = value; }


        [DataMember]
        public NumbersSettings Numbers { get => _numbers ?? (_numbers = new NumbersSettings()); set => _numbers = value; }


        [DataMember]
        public PunctuationSettings Punctuations { get => _punctuations ?? (_punctuations = new PunctuationSettings()); set => _punctuations = value; }


        [DataMember]
        public QuotesApostrophesSettings QuotesApostrophes { get => _quotesApostrophes ?? (_quotesApostrophes = new QuotesApostrophesSettings()); set => _quotesApostrophes = value; }


        /// <summary>
        /// Measurements is the last operand of IsActivated, so that check reads it only when all
        /// nine other groups are inactive.
        /// </summary>
        [DataMember]
        public MeasurementSettings Measurements { get => _measurements ?? (_measurements = new MeasurementSettings()); set => _measurements = value; }
    }
}
