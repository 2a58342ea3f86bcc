/*
 * Inconsistency options for the target side, with nothing added to the base.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies
{
    [DataContract]
    public class TargetInconsistencySubSettings : InconsistencySubSettings { }
}
