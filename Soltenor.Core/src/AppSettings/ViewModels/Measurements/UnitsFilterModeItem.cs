namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    /// <summary>
    /// Represents a units status filter mode in the editor's filter combo box.
    /// </summary>
    public sealed class UnitsFilterModeItem
    {
        /// <summary>
        /// Gets the mode this item represents.
        /// </summary>
        public UnitsFilterMode Mode { get; private set; }

        /// <summary>
        /// Gets the title of the filter mode.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Initialises a new filter mode item.
        /// </summary>
        /// <param name="mode">The mode this item represents.</param>
        /// <param name="title">The title of the filter mode.</param>
        public UnitsFilterModeItem(UnitsFilterMode mode, string title)
        {
            // Title is shown as the combo box entry; it is stored as given, including null.
            Mode = mode;
            Title = title;
        }
    }
}
