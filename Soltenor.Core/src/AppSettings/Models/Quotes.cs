/*
 * Serializable pair of characters, Initial and Final, set together by the constructor.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class Quotes
    {
        [DataMember]
        public char Initial { get; set; }

        [DataMember]
        public char Final { get; set; }

        public Quotes(char initial, char final)
        {
            this.Initial = initial;
            this.Final = final;
        }
    }
}
