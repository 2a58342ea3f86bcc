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
		ID
	}
}
