using System;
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

        /// <summary>
        /// The number as it is written in the given format.
        /// </summary>
        public static string GetFormatting(this string text, NumberFormatInfo format)
        {
            return GetFormatting(text, format, format);
        }

        /// <summary>
        /// Reads the number as written in the source format and writes it in the target format:
        /// "-" for a minus sign, whole digits grouped by threes with the target group separator,
        /// then the target decimal separator and the fraction digits as written. The last
        /// separator is the decimal one when fewer or more than three digits follow it, or when it
        /// is the source decimal separator and stands once.
        /// </summary>
        public static string GetFormatting(this string text, NumberFormatInfo source, NumberFormatInfo target)
        {
            var number = (text ?? string.Empty).NormalizedMinusSigns().Trim();
            var negative = number.StartsWith("-");
            if (negative) number = number.Substring(1);

            var last = number.Length - 1;
            while (last >= 0 && char.IsDigit(number[last])) last--;
            string whole = number, fraction = null;
            if (last >= 0)
            {
                var separator = number[last].ToString();
                var tail = number.Substring(last + 1);
                if (tail.Length != 3 || (separator == source.NumberDecimalSeparator && number.IndexOf(separator, StringComparison.Ordinal) == last))
                {
                    whole = number.Substring(0, last);
                    fraction = tail;
                }
            }

            var digits = whole.Where(char.IsDigit).ToArray();
            var result = new global::System.Text.StringBuilder(negative ? "-" : string.Empty);
            for (var i = 0; i < digits.Length; i++)
            {
                if (i > 0 && (digits.Length - i) % 3 == 0) result.Append(target.NumberGroupSeparator);
                result.Append(digits[i]);
            }
            if (fraction != null) result.Append(target.NumberDecimalSeparator).Append(fraction);
            return result.ToString();
        }
    }
}
