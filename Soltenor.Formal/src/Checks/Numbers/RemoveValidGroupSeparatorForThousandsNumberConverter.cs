using System.Linq;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Formal.Checks.Numbers
{
    /// <summary>
    /// The counterpart of DoNotRequireGroupSeparatorForThousandsNumberConverter on the expected
    /// side: a four-digit number written with one group separator, such as "1,000", loses the
    /// separator, so "1000" in the target counts as valid. The minus variant is kept.
    /// </summary>
    internal class RemoveValidGroupSeparatorForThousandsNumberConverter : INumberFormattingConverter
    {
        private readonly string _groupSeparator;

        public RemoveValidGroupSeparatorForThousandsNumberConverter(string groupSeparator)
        {
            _groupSeparator = groupSeparator;
        }

        public string Apply(string number)
        {
            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(_groupSeparator))
            {
                return number;
            }

            var isNegative = number.NormalizedMinusSigns().First() == '-';
            var finalNumber = isNegative ? number.Substring(1) : number;
            if (finalNumber.Length == 4 + _groupSeparator.Length && finalNumber.Substring(1, _groupSeparator.Length) == _groupSeparator)
            {
                var digits = finalNumber.Remove(1, _groupSeparator.Length);
                if (digits.All(char.IsDigit))
                {
                    finalNumber = digits;
                }
            }
            return isNegative ? number[0] + finalNumber : finalNumber;
        }
    }
}
