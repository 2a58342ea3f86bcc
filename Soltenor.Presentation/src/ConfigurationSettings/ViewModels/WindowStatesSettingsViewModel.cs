/*
 * Binds the main window's and report window's size and position, and the main window state, to
 * IWindowStatesSettings, so values written through bindings land directly in the settings store.
 * Each setter writes only when the value differs and then raises PropertyChanged under a literal
 * property name. The constructor adjusts the stored state once, so a saved minimized state is not
 * carried into the next session.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;

namespace Soltenor.Presentation.ConfigurationSettings.ViewModels
{
    [Export]
    public class WindowStatesSettingsViewModel : ViewModelBase
    {
        private readonly IWindowStatesSettings _settings;

        [ImportingConstructor]
        public WindowStatesSettingsViewModel(IWindowStatesSettings settings)
        {
            _settings = settings;

            // Restoring the state of a minimized window is undesirable
            if (_settings.WindowsState == WindowState.Minimized)
            {
                // Only Minimized is rewritten. Maximized and Normal are kept, and the new state is
                // written back to the store rather than just held here.
                _settings.WindowsState = WindowState.Normal;
            }
        }

        /// <summary>
        /// The notification names in these setters are string literals, so renaming a property
        /// without updating its string leaves bindings without change notifications.
        /// </summary>
        public int MainWindowWidth
        {
            get
            {
                return _settings.MainWindowWidth;
            }
            set
            {
                if (_settings.MainWindowWidth != value)
                {
                    _settings.MainWindowWidth = value;
                    OnPropertyChanged("MainWindowWidth");
                }
            }
        }

        public int MainWindowHeight
        {
            get
            {
                return _settings.MainWindowHeight;
            }
            set
            {
                if (_settings.MainWindowHeight != value)
                {
                    _settings.MainWindowHeight = value;
                    OnPropertyChanged("MainWindowHeight");
                }
            }
        }

        public int MainWindowLeft
        {
            get
            {
                return _settings.MainWindowLeft;
            }
            set
            {
                if (_settings.MainWindowLeft != value)
                {
                    _settings.MainWindowLeft = value;
                    OnPropertyChanged("MainWindowLeft");
                }
            }
        }

        public int MainWindowTop
        {
            get
            {
                return _settings.MainWindowTop;
            }
            set
            {
                if (_settings.MainWindowTop != value)
                {
                    _settings.MainWindowTop = value;
                    OnPropertyChanged("MainWindowTop");
                }
            }
        }

        /// <summary>
        /// The store and this property both use the spelling WindowsState, and bindings have to use
        /// that exact name.
        /// </summary>
        public WindowState WindowsState
        {
            get
            {
                return _settings.WindowsState;
            }
            set
            {
                if (_settings.WindowsState != value)
                {
                    _settings.WindowsState = value;
                    OnPropertyChanged("WindowsState");
                }
            }
        }

        /// <summary>
        /// The report window properties follow the same pattern as the main window ones, each
        /// backed by its own stored field.
        /// </summary>
        public int ReportWindowWidth
        {
            get
            {
                return _settings.ReportWindowWidth;
            }
            set
            {
                if (_settings.ReportWindowWidth != value)
                {
                    _settings.ReportWindowWidth = value;
                    OnPropertyChanged("ReportWindowWidth");
                }
            }
        }

        public int ReportWindowHeight
        {
            get
            {
                return _settings.ReportWindowHeight;
            }
            set
            {
                if (_settings.ReportWindowHeight != value)
                {
                    _settings.ReportWindowHeight = value;
                    OnPropertyChanged("ReportWindowHeight");
                }
            }
        }

        public int ReportWindowLeft
        {
            get
            {
                return _settings.ReportWindowLeft;
            }
            set
            {
                if (_settings.ReportWindowLeft != value)
                {
                    _settings.ReportWindowLeft = value;
                    OnPropertyChanged("ReportWindowLeft");
                }
            }
        }

        public int ReportWindowTop
        {
            get
            {
                return _settings.ReportWindowTop;
            }
            set
            {
                if (_settings.ReportWindowTop != value)
                {
                    _settings.ReportWindowTop = value;
                    OnPropertyChanged("ReportWindowTop");
                }
            }
        }
    }
}
