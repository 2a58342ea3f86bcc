/*
 * Thin ObservableRecipient base whose constructors pass the toolkit's default messenger, or a
 * supplied one, straight through.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Soltenor.Core.Mvvm
{
    public abstract class RecipientViewModelBase : ObservableRecipient
    {
        protected RecipientViewModelBase() : base()
        {
        }

        protected RecipientViewModelBase(IMessenger messenger) : base(messenger)
        {
        }
    }
}
