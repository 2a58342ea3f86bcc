/*
 * Stores the size, position and state of the main window and the report window in the local user
 * settings store. Every setter writes one value and saves the store straight away, so setting all
 * four bounds saves four times. The left and top getters return zero in place of any negative
 * stored value, while width, height and state come back as stored.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Properties;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof (IWindowStatesSettings))]
    internal class WindowStatesSettings : IWindowStatesSettings
    {
        public int MainWindowWidth
        {
            get { return Settings.Default.Width; }
            set
            {
                Settings.Default.Width = value;
                Settings.Default.SafeSave();
            }
        }
        public int MainWindowHeight
        {
            get { return Settings.Default.Height; }
            set
            {
                Settings.Default.Height = value;
                Settings.Default.SafeSave();
            }
        }
        /// <summary>
        /// Math.Max turns a stored left of -8 into 0 when reading. The stored value stays -8 until
        /// the setter writes a new one.
        /// </summary>
        public int MainWindowLeft
        {
            get { return Math.Max(Settings.Default.Left, 0); }
            set
            {
                Settings.Default.Left = value;
                Settings.Default.SafeSave();
            }
        }
        public int MainWindowTop
        {
            get { return Math.Max(Settings.Default.Top, 0); }
            set
            {
                Settings.Default.Top = value;
                Settings.Default.SafeSave();
            }
        }
        /// <summary>
        /// The WPF WindowState enum value is kept directly in the settings store, with no clamping
        /// or conversion.
        /// </summary>
        public WindowState WindowsState
        {
            get { return Settings.Default.WindowState; }
            set
            {
                Settings.Default.WindowState = value;
                Settings.Default.SafeSave();
            }
        }
        public int ReportWindowWidth
        {
            get { return Settings.Default.RepWidth; }
            set
            {
                Settings.Default.RepWidth = value;
                Settings.Default.SafeSave();
            }
        }
        public int ReportWindowHeight
        {
            get { return Settings.Default.RepHeight; }
            set
            {
                Settings.Default.RepHeight = value;
                Settings.Default.SafeSave();
            }
        }
        /// <summary>
        /// Clamped the same way as the main window: a stored report left of -20 reads as 0.
        /// </summary>
        public int ReportWindowLeft
        {
            get { return Math.Max(Settings.Default.RepLeft, 0); }
            set
            {
                Settings.Default.RepLeft = value;
                Settings.Default.SafeSave();
            }
        }
        public int ReportWindowTop
        {
            get { return Math.Max(Settings.Default.RepTop, 0); }
            set
            {
                Settings.Default.RepTop = value;
                Settings.Default.SafeSave();
            }
        }
    }
}
