/*
 * Groups the options and window-state settings view models under one MEF-exported view model, so
 * one import gives a view both settings sections.
 */
namespace Soltenor.Presentation.ConfigurationSettings.ViewModels
{
    using Soltenor.Core.Mvvm;
    using System.ComponentModel.Composition;

    [Export]
    public class ConfigSettingsViewModel : ViewModelBase
    {
        public OptionsSettingsViewModel Options
        {
            get;
            private set;
        }

        public WindowStatesSettingsViewModel WindowStates
        {
            get;
            private set;
        }

        /// <summary>
        /// MEF supplies both arguments from its container when it creates this export; the private
        /// setters mean only this class can replace them.
        /// </summary>
        [ImportingConstructor]
        public ConfigSettingsViewModel(OptionsSettingsViewModel optionsSettingsViewModel, WindowStatesSettingsViewModel windowStatesSettingsViewModel)
        {
            this.Options = optionsSettingsViewModel;
            WindowStates = windowStatesSettingsViewModel;
        }
    }
}
