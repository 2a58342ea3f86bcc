/*
 * Serializable property-change base: setters call SetProperty, which raises PropertyChanged only
 * when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Soltenor.Core.Mvvm
{
    [Serializable]
    public abstract class DataContractViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps event subscribers out of serialization, so a deserialized object starts with no
        /// handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses default equality, so an equal value returns false and notifies nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
