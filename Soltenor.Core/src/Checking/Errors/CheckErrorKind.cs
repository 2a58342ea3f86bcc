using System;
using System.Runtime.Serialization;

namespace Soltenor.Core.Checking.Errors
{
    /// <summary>
    /// A kind of error: its title and the fixed Guid that identifies it; kinds are equal by Id.
    /// </summary>
    [DataContract]
    public class CheckErrorKind
    {
        public CheckErrorKind()
        {
        }

        public CheckErrorKind(string message, Guid id)
        {
            Message = message;
            Id = id;
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Message { get; set; }

        public override bool Equals(object obj) => obj is CheckErrorKind other && other.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();

        public static bool operator ==(CheckErrorKind a, CheckErrorKind b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));

        public static bool operator !=(CheckErrorKind a, CheckErrorKind b) => !(a == b);

        public override string ToString() => Message;
    }
}
