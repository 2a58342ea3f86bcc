/*
 * Root data-contract type for settings groups, which count as activated unless a subclass
 * overrides IsActivated.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.SpecificSettings
{
    [DataContract]
    public abstract class BaseSettings
    {
        public virtual bool IsActivated => true;
    }
}
