/*
 * Data contract carrying a single language code from the code field.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class Lang
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }
    }
}
