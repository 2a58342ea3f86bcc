/*
 * Reasons a measurement unit row can be given a status, such as a duplicate spelling.
 */
namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
	public enum UnitStatusKind
	{
		TargetNone,
		SourceNone,
		DefaultEmpty,
		DuplicateSpelling,
		SameAsSource
	}
}
