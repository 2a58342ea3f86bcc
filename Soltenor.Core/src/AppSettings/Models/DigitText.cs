/*
 * Serializable pairing of a nullable digit with a list of its text forms.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class DigitText
    {
        [DataMember]
        public int? Digit { get; set; }

        [DataMember]
        public List<string> Forms { get; set; }

        public DigitText(int digit, List<string> text)
        {
            Digit = digit;
            Forms = text;
        }

        /// <summary>
        /// Leaves Digit null and gives Forms an empty list.
        /// </summary>
        public DigitText()
        {
            Forms = new List<string>();
        }
    }
}
