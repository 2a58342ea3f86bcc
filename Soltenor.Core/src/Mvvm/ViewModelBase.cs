/*
 * Observable base whose Messenger property always returns the shared
 * WeakReferenceMessenger.Default instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Soltenor.Core.Mvvm
{
    public abstract class ViewModelBase : ObservableObject
    {
        protected IMessenger Messenger => WeakReferenceMessenger.Default;
    }
}
