/*
 * Filters for the measurement units list: all, missing, inherited or conflicting units.
 */
namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
	public enum UnitsFilterMode
	{
		All,
		Missing,
		Inherited,
		Conflicts
	}
}
