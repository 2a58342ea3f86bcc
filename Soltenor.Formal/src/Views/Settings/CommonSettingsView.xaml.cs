/*
 * Settings view that takes its view model from MEF and uses it as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Formal.ViewModels.Settings;

namespace Soltenor.Formal.Views.Settings
{
	[Export]
	public partial class CommonSettingsView : UserControl
	{
		/// <summary>
		/// Write-only, because the imported instance is only stored as DataContext for the XAML
		/// bindings.
		/// </summary>
		[Import]
		public CommonSettingsViewModel ViewModel
		{
            set { DataContext = value; }
		}

		public CommonSettingsView ()
		{
			InitializeComponent ();
		}
	}
}
