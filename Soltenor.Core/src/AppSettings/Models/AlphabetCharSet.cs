/*
 * Serializable range of two integer bounds, Start and Finish, compared by value so equal ranges
 * match in sets and dictionaries.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class AlphabetCharSet
    {
        [DataMember]
        public int Start { get; set; }

        [DataMember]
        public int Finish { get; set; }

        public AlphabetCharSet(int start, int finish)
        {
            Start = start;
            Finish = finish;
        }

        /// <summary>
        /// A single value becomes a one-item range whose Start and Finish are the same.
        /// </summary>
        public AlphabetCharSet(int start)
        {
            Start = start;
            Finish = start;
        }

        public override bool Equals(object obj)
        {
            // The exact runtime types must match, so a subclass instance never equals a base
            // instance with the same bounds.
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }
            var other = (AlphabetCharSet)obj;
            return Start == other.Start && Finish == other.Finish;
        }

        public override int GetHashCode()
        {
            // Int32 hashes are the values themselves, so (1,2) and (2,1) both hash to 3, and any
            // range like (65,65) hashes to 0.
            return Start.GetHashCode() ^ Finish.GetHashCode();
        }
    }
}
