/*
 * Data contract for an OAuth token response, mapping its snake_case keys onto properties.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Memsource
{
    [DataContract]
    public class PhraseOAuthResponse
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "issued_token_type")]
        public string IssuedTokenType { get; set; }

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// An int count; under OAuth 2.0, expires_in is a lifetime in seconds, not a point in time.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }
    }
}
