/*
 * Fills the about window with the entry assembly's name and version; each import gets a new
 * window.
 */
using System.ComponentModel.Composition;
using System.Reflection;

namespace Soltenor.Presentation.Help
{
    /// <summary>
    /// Names the program and the version that runs.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            // The entry assembly can be null, and then both texts are set to null.
            var entry = Assembly.GetEntryAssembly()?.GetName();
            ProductText.Text = entry?.Name;
            VersionText.Text = entry?.Version?.ToString();
        }
    }
}
