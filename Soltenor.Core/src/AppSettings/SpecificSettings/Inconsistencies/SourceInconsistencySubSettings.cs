/*
 * Inconsistency options for the source side, with nothing added to the base.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies
{
    [DataContract]
    public class SourceInconsistencySubSettings : InconsistencySubSettings { }
}
