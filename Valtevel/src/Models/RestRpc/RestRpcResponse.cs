/*
 * The JSON-RPC reply body. Result carries the value of a successful call and Error a failure;
 * whichever the reply leaves out keeps its default.
 */
using Newtonsoft.Json;

namespace Valtevel.Models.RestRpc
{
    public class RestRpcResponse<T>
    {
        [JsonProperty("result")]
        public T Result { get; set; }

        [JsonProperty("error")]
        public RestRpcError Error { get; set; }
    }
}
