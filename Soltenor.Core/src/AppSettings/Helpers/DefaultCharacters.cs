/*
 * Shared character constants: a straight double quote and the typographic right single quotation
 * mark.
 */
namespace Soltenor.Core.AppSettings.Helpers
{
  public static class DefaultCharacters
  {
    public const char Quote = '"';
    public const char Apostrophe = '\u2019';
  }
}
