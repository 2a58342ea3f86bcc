/*
 * Binds a project's slug and name. No numeric id is read.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Transifex
{
    [DataContract]
    public class TransifexProject
    {
        [DataMember(Name = "slug")]
        public string Slug { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
