/*
 * Exposes the application's persisted user settings (backup options, tag mode, display flags and
 * segment font) through ICoreConfigSettings, backed by the generated Properties.Settings.Default
 * store. Every getter reads the current in-memory value from that store. Every setter assigns the
 * value and then calls SafeSave at once, so each change is saved on its own rather than in a
 * batch.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.CoreConfigSettings.Interfaces;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Core.CoreConfigSettings.Implementations
{
    /// <summary>
    /// The MEF Export attribute registers this internal class as the ICoreConfigSettings part, so
    /// consumers obtain it through composition rather than by constructing it.
    /// </summary>
    [Export(typeof(ICoreConfigSettings))]
    internal class CoreConfigSettings : ICoreConfigSettings
    {
        public bool IsBackupEnabled
        {
            get => Properties.Settings.Default.IsBackupEnabled;
            set
            {
                Properties.Settings.Default.IsBackupEnabled = value;
                // Saving straight after the assignment lets the change survive a restart. Every
                // setter below repeats this assign-then-save pattern, so a new setting should
                // follow it.
                Properties.Settings.Default.SafeSave();
            }
        }

        public int BackupCopiesCount
        {
            get => Properties.Settings.Default.BackupCopiesCount;
            set
            {
                Properties.Settings.Default.BackupCopiesCount = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string TmxEditingName
        {
            get => Properties.Settings.Default.TmxEditingName;
            set
            {
                Properties.Settings.Default.TmxEditingName = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        /// <summary>
        /// TagMode is stored as a plain int, and no range check is made here, so any value is
        /// written and saved as given.
        /// </summary>
        public int TagMode
        {
            get => Properties.Settings.Default.TagMode;
            set
            {
                Properties.Settings.Default.TagMode = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public bool ShowSpaces
        {
            get => Properties.Settings.Default.ShowSpaces;
            set
            {
                Properties.Settings.Default.ShowSpaces = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public bool ShowComments
        {
            get => Properties.Settings.Default.ShowComments;
            set
            {
                Properties.Settings.Default.ShowComments = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string SegmentFontFamily
        {
            get => Properties.Settings.Default.SegmentFontFamily;
            set
            {
                Properties.Settings.Default.SegmentFontFamily = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public double SegmentFontSize
        {
            get => Properties.Settings.Default.SegmentFontSize;
            set
            {
                Properties.Settings.Default.SegmentFontSize = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public bool WrapText
        {
            get => Properties.Settings.Default.WrapText;
            set
            {
                Properties.Settings.Default.WrapText = value;
                Properties.Settings.Default.SafeSave();
            }
        }
    }
}
