using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;

namespace Soltenor.Core.AppSettings.ViewModels
{
    /// <summary>
    /// Base of the settings tabs: a header and the settings section it edits. When another profile
    /// is loaded the section is another object, so the tab is told to rebind.
    /// </summary>
    public abstract class BaseSettingsViewModel : ViewModelBase
    {
        protected readonly IAppSettingsService _settingsService;
        protected readonly IEventBus _eventBus;
        // Subclasses subscribe to ProfileLoadedMessage themselves, and the bus takes one handler per
        // recipient and message, so the base listens under its own recipient.
        private readonly object _profileRecipient = new object();

        protected BaseSettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus)
        {
            _settingsService = settingsService;
            _eventBus = eventBus;
            _eventBus.SubscribeOnUIThread<ProfileLoadedMessage>(_profileRecipient, m => OnSettingsChanged());
        }

        public abstract string HeaderInfo { get; }

        public abstract BaseSettings Settings { get; }

        protected virtual void OnSettingsChanged()
        {
            OnPropertyChanged(nameof(Settings));
        }
    }
}
