/*
 * Adds no members to TerminologySubSettings; it is a separate data-contract type used for the
 * target settings.
 */
using System.Runtime.Serialization;


namespace Soltenor.Core.AppSettings.SpecificSettings.Terminologies
{
    [DataContract]
    public class TargetTerminologySubSettings : TerminologySubSettings
    {

    }
}
