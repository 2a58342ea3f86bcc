using System.Globalization;
using System.Linq;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Utilities.Numbers
{
    public static class NumbersUtility
    {
        /// <summary>
        /// Reads a number written with the given separators: spaces and group separators are
        /// dropped, minus-like signs become "-", the decimal separator is read as the decimal point.
        /// Throws FormatException when the rest is no number.
        /// </summary>
        public static decimal GetNumber(this string text, NumberFormatInfo format)
        {
            var value = new string(text.NormalizedMinusSigns().Where(c => !char.IsWhiteSpace(c) && c != '\u200B').ToArray());
            if (!string.IsNullOrEmpty(format.NumberGroupSeparator) && format.NumberGroupSeparator.Trim().Length > 0)
                value = value.Replace(format.NumberGroupSeparator.Trim(), string.Empty);
            if (!string.IsNullOrEmpty(format.NumberDecimalSeparator) && format.NumberDecimalSeparator != ".")
                value = value.Replace(format.NumberDecimalSeparator, ".");
            return decimal.Parse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }
    }
}
