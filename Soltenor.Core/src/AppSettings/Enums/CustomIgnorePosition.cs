/*
 * Four positions a custom ignore can take relative to highlighting, including ignoring the
 * highlighting itself.
 */
namespace Soltenor.Core.AppSettings.Enums
{
	public enum CustomIgnorePosition
	{
		BeforeHighlighting,
		InsideHighlighting,
		AfterHighlighting,
		IgnoreHighlighting
	}
}
