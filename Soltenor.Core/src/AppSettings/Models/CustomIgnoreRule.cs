/*
 * Serializable custom ignore rule with an Id, a name, an error kind and an expression. Each is
 * held in an AppSetting field created lazily by its getter. Equality and hashing read the backing
 * fields directly rather than the properties, so comparing two rules never creates defaults or
 * generates a fresh Id.
 */
using System;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class CustomIgnoreRule
    {
        private AppSetting<Guid> _id;
        private AppSetting<string> _name;
        private AppSetting<CheckErrorKind> _errorKind;
        private AppSetting<string> _expression;

        [DataMember]
        public AppSetting<Guid> Id
        {
            // A rule without a stored Id gets a new random Guid on the first read of Id.
            get { return _id ?? (_id = new AppSetting<Guid>(Guid.NewGuid())); }
            set { _id = value; }
        }

        [DataMember]
        public AppSetting<string> Name
        {
            get { return _name ?? (_name = new AppSetting<string>(string.Empty)); }
            set { _name = value; }
        }

        [DataMember]
        public AppSetting<CheckErrorKind> ErrorKind
        {
            // Uses the parameterless AppSetting constructor, unlike the other members, which pass
            // an explicit default.
            get { return _errorKind ?? (_errorKind = new AppSetting<CheckErrorKind>()); }
            set { _errorKind = value; }
        }

        [DataMember]
        public AppSetting<string> Expression
        {
            get { return _expression ?? (_expression = new AppSetting<string>(string.Empty)); }
            set { _expression = value; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) 
                return true;

            // The type pattern also rejects null, since a null reference never matches.
            if (!(obj is CustomIgnoreRule other)) 
                return false;

            // A missing Id field, or a null AppSetting value, counts as Guid.Empty, so two rules
            // that have never had Id read compare equal on this member.
            if ((_id?.Value ?? Guid.Empty) != (other._id?.Value ?? Guid.Empty)) 
                return false;

            // The static object.Equals handles null on either side and compares boxed values.
            if (!Equals(_errorKind?.Value, other._errorKind?.Value)) 
                return false;

            if (!string.Equals(_expression?.Value, other._expression?.Value)) 
                return false;

            if (!string.Equals(_name?.Value, other._name?.Value)) 
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // XOR with 47 makes a rule with only an empty Id hash to 47 instead of 0.
                var hashCode = (_id?.Value ?? Guid.Empty).GetHashCode() ^ 47;
                var errorKindValue = _errorKind?.Value;
                if (errorKindValue != null)
                    hashCode = hashCode ^ errorKindValue.GetHashCode();
                var nameValue = _name?.Value;
                // Null and empty names both leave the hash unchanged, which stays consistent with
                // Equals because unequal values may still share a hash.
                if (!string.IsNullOrEmpty(nameValue))
                    hashCode = hashCode ^ nameValue.GetHashCode();
                var expressionValue = _expression?.Value;
                if (!string.IsNullOrEmpty(expressionValue))
                    hashCode = hashCode ^ expressionValue.GetHashCode();

                return hashCode;
            }
        }
    }
}
