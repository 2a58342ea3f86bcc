namespace Soltenor.Core.Domain.Enums
{
	/// <summary>
	/// Tag display modes.
	/// </summary>
	public enum TagMode
	{
		Short,
		Medium,
		Long,
		Special,
		ID,
		/// <summary>
		/// Reports: tags as their short text, without the display mode chosen on screen.
		/// </summary>
		Hidden
	}
}
