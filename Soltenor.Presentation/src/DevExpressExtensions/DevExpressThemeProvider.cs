/*
 * A const DevExpress theme name, so callers embed its value at compile time.
 */
namespace Soltenor.Presentation.DevExpressExtensions
{
    public static class DevExpressThemeProvider
    {
        public const string Current = "Office2010Blue";
    } 
}
