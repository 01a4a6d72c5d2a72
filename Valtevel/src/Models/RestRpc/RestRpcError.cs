using Newtonsoft.Json;
using Valtevel.Enums.Rest;

namespace Valtevel.Models.RestRpc
{
    public class RestRpcError
    {
        /// <summary>
        /// The JSON-RPC error code; RestErrorCodes' values are the codes themselves.
        /// </summary>
        [JsonProperty("code")]
        public RestErrorCodes CodeName { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
