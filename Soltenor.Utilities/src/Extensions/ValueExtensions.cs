using System.Text.RegularExpressions;

namespace Soltenor.Utilities.Extensions
{
    public static class ValueExtensions
    {
        public static string ToYesNo(this bool value)
        {
            return value ? "Yes" : "No";
        }

        /// <summary>
        /// True when <paramref name="capture"/> lies wholly inside <paramref name="other"/>.
        /// </summary>
        public static bool IsSubMatch(this Capture capture, Capture other)
        {
            return capture.Index >= other.Index && capture.Index + capture.Length <= other.Index + other.Length;
        }
    }
}
