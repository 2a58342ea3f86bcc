/*
 * Whether a symbol cell has its own value, an inherited value, or none.
 */
namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
	public enum SymbolCellState
	{
		Own,
		Inherited,
		None
	}
}
