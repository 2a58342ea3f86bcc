namespace Soltenor.Core.AppSettings.Enums
{
	/// <summary>
	/// What happens to an error a custom ignore rule matches.
	/// </summary>
	public enum CustomIgnoreMode
	{
		RemoveFromReport,
		MarkAsNoError
	}
}
