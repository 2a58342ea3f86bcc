/*
 * Holds the TQA options: an on/off flag, a pass/fail threshold and a collection of penalty scores,
 * each a serialized AppSetting that its getter creates lazily.
 */
using Soltenor.Core.AppSettings.Implementations;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;


namespace Soltenor.Core.AppSettings.SpecificSettings.TQA
{
    [DataContract]
    public class TQASettings : BaseSettings
    {
        private AppSetting<bool> _isTQAEnabled;
        [DataMember]
        public AppSetting<bool> IsTQAEnabled
        {
            get => _isTQAEnabled ??= new AppSetting<bool>();
            set => _isTQAEnabled = value;
        }

        private AppSetting<int> _passFailThreshold;
        [DataMember]
        public AppSetting<int> PassFailThreshold
        {
            // Only when the field is null is the wrapper built, with 50 passed to its constructor;
            // a loaded instance keeps its own value.
            get => _passFailThreshold ??= new AppSetting<int>(50);
            set => _passFailThreshold = value;
        }

        private AppSetting<ObservableCollection<TQAPenaltyScores>> _scores;
        [DataMember]
        public AppSetting<ObservableCollection<TQAPenaltyScores>> PenaltyScores
        {
            get
            { 
                // Only a null wrapper is replaced here, and the new one wraps a new empty
                // ObservableCollection owned by this object; the serialized key is PenaltyScores,
                // not the field name.
                return _scores ??= new AppSetting<ObservableCollection<TQAPenaltyScores>>(new ObservableCollection<TQAPenaltyScores>());
            }
            set => _scores = value;
        }
    }
}
