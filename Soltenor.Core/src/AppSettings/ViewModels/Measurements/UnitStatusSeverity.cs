/*
 * Status severity levels; their underlying values rise from None up to Error.
 */
namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
	public enum UnitStatusSeverity
	{
		None,
		Info,
		Warning,
		Error
	}
}
