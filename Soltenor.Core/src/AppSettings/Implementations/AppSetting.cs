/*
 * Wraps one serialisable value that raises PropertyChanged for Value only when it truly changes
 * and the global suppression flag is off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Implementations
{
    /// <summary>
    /// One stored setting value; a change notifies listeners unless notifications are suppressed.
    /// </summary>
    [DataContract]
    public class AppSetting<T> : INotifyPropertyChanged
    {
        private T _value;

        public AppSetting()
        {
        }

        public AppSetting(T value)
        {
            _value = value;
        }

        [DataMember]
        public T Value
        {
            get => _value;
            set
            {
                // Equality uses the type's default comparer, so assigning an equal value never
                // notifies; changing the contents of a held list is not a change at all.
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                if (!AppSettingEventSuppression.IsSuppressed)
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
