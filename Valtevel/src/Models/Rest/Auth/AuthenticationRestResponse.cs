/*
 * The result of authentication: the session id the server returns.
 */
using Newtonsoft.Json;

namespace Valtevel.Models.Rest.Auth
{
    public class AuthenticationRestResponse
    {
        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
