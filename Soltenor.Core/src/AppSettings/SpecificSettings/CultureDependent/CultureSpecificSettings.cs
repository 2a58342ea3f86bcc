/*
 * Groups six culture-dependent sections into one data-contract object that can be serialized and
 * copied as a whole: quotes and apostrophes, measurements, numbers, punctuation, signs and
 * alphabets. Each section is created on its first read, so even a fresh or partly deserialized
 * instance never returns a null section. Clone makes an independent copy through a JSON round
 * trip.
 */
using System.Runtime.Serialization;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class CultureSpecificSettings : System.ICloneable
    {
        private QuotesApostrophesCultureSpecificSettings _quotesApostrophes;
        private MeasurementCultureSpecificSettings _measurements;
        private NumberCultureSpecificSettings _numbers;
        private PunctuationsCultureSpecificSettings _punctuations;
        private SignsCultureSpecificSettings _signs;
        private AlphabetsCultureSpecificSettings _alphabets;

        [DataMember]
        public QuotesApostrophesCultureSpecificSettings QuotesApostrophes
        {
            // Every section uses the same lazy pattern. Reading a null field creates and stores a
            // default section, and assigning null only resets it, so the next read yields a new
            // default rather than null.
            get => _quotesApostrophes ?? (_quotesApostrophes = new QuotesApostrophesCultureSpecificSettings());
            set => _quotesApostrophes = value;
        }

        [DataMember]
        public MeasurementCultureSpecificSettings Measurements
        {
            get => _measurements ?? (_measurements = new MeasurementCultureSpecificSettings());
            set => _measurements = value;
        }

        [DataMember]
        public NumberCultureSpecificSettings Numbers
        {
            get => _numbers ?? (_numbers = new NumberCultureSpecificSettings());
            set => _numbers = value;
        }

        [DataMember]
        public PunctuationsCultureSpecificSettings Punctuations
        {
            get => _punctuations ?? (_punctuations = new PunctuationsCultureSpecificSettings());
            set => _punctuations = value;
        }

        [DataMember]
        public SignsCultureSpecificSettings Signs
        {
            get => _signs ?? (_signs = new SignsCultureSpecificSettings());
            set => _signs = value;
        }

        [DataMember]
        public AlphabetsCultureSpecificSettings Alphabets
        {
            get => _alphabets ?? (_alphabets = new AlphabetsCultureSpecificSettings());
            set => _alphabets = value;
        }

        /// <summary>
        /// Builds the copy by serializing this object to JSON and deserializing the text into a new
        /// CultureSpecificSettings. The copy therefore holds rebuilt sections instead of references
        /// shared with the original. A section left out of the JSON comes back as its getter's
        /// default.
        /// </summary>
        public object Clone() => JsonUtility.Deserialized<CultureSpecificSettings>(JsonUtility.Serialized(this));
    }
}
