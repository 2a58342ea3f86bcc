/*
 * Binds a language object that holds nothing but its code.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Transifex
{
    [DataContract]
    public class TransifexLanguage
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }
    }
}
