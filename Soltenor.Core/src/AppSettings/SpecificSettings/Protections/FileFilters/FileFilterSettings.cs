/*
 * Groups the serialisable protection filter settings of ten file formats, with one property per
 * format. Each getter uses ??= to create its settings object the first time it is read, so a fresh
 * instance, or a profile saved without some format, still hands out a usable object. A setter may
 * replace the object, and assigning null only leads to a new default on the next read.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    /// <summary>
    /// The protection filters of each file format; each is created on first read.
    /// </summary>
    [DataContract]
    public class FileFilterSettings : BaseSettings
    {
        private XliffFilterSettings _xliffFilterSettings;
        [DataMember]
        public XliffFilterSettings XliffFilterSettings
        {
            // The object is created once and then kept, so repeated reads return the same instance
            // until a setter or deserialisation replaces it.
            get => _xliffFilterSettings ??= new XliffFilterSettings();
            set => _xliffFilterSettings = value;
        }

        private SdlXliffFilterSettings _sdlXliffFilterSettings;
        [DataMember]
        public SdlXliffFilterSettings SdlXliffFilterSettings
        {
            get => _sdlXliffFilterSettings ??= new SdlXliffFilterSettings();
            set => _sdlXliffFilterSettings = value;
        }

        /// <summary>
        /// Property names, not type names, become the serialised member names; this one and several
        /// others differ from their types, so renaming a property changes what stored profiles
        /// match.
        /// </summary>
        private MemoqXliffFilterSettings _memoqFilterSettings;
        [DataMember]
        public MemoqXliffFilterSettings MemoqFilterSettings
        {
            get => _memoqFilterSettings ??= new MemoqXliffFilterSettings();
            set => _memoqFilterSettings = value;
        }

        private MemSourceXliffFilterSettings _memSourceFilterSettings;
        [DataMember]
        public MemSourceXliffFilterSettings MemSourceFilterSettings
        {
            get => _memSourceFilterSettings ??= new MemSourceXliffFilterSettings();
            set => _memSourceFilterSettings = value;
        }

        private LogoportXliffFilterSettings _logoportFilterSettings;
        [DataMember]
        public LogoportXliffFilterSettings LogoportFilterSettings
        {
            get => _logoportFilterSettings ??= new LogoportXliffFilterSettings();
            set => _logoportFilterSettings = value;
        }

        private IdiomXliffFilterSettings _idiomFilterSettings;
        [DataMember]
        public IdiomXliffFilterSettings IdiomFilterSettings
        {
            get => _idiomFilterSettings ??= new IdiomXliffFilterSettings();
            set => _idiomFilterSettings = value;
        }

        /// <summary>
        /// Each format's object is independent; reading one getter never creates the others.
        /// </summary>
        private ItdFilterSettings _itdFilterSettings;
        [DataMember]
        public ItdFilterSettings ItdFilterSettings
        {
            get => _itdFilterSettings ??= new ItdFilterSettings();
            set => _itdFilterSettings = value;
        }

        private DocFilterSettings _docFilterSettings;
        [DataMember]
        public DocFilterSettings DocFilterSettings
        {
            get => _docFilterSettings ??= new DocFilterSettings();
            set => _docFilterSettings = value;
        }

        private TtxFilterSettings _ttxFilterSettings;
        [DataMember]
        public TtxFilterSettings TtxFilterSettings
        {
            get => _ttxFilterSettings ??= new TtxFilterSettings();
            set => _ttxFilterSettings = value;
        }

        private TxmlFilterSettings _txmlFilterSettings;
        [DataMember]
        public TxmlFilterSettings TxmlFilterSettings
        {
            get => _txmlFilterSettings ??= new TxmlFilterSettings();
            set => _txmlFilterSettings = value;
        }
    }
}
