/*
 * Adds nothing to BaseSettings beyond being a separate data-contract base type.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.SpecificSettings
{
    [DataContract]
    public abstract class BaseCompositeSettings : BaseSettings
    {
    }
}
