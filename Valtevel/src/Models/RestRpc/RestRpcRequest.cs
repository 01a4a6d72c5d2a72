/*
 * The JSON-RPC request body. Newtonsoft serialises its getter-only properties, each under the wire
 * key on its attribute.
 */
using System.Threading;
using Newtonsoft.Json;

namespace Valtevel.Models.RestRpc
{
    public class RestRpcRequest
    {
        /// <summary>
        /// Shared by every request. Interlocked.Increment gives concurrent constructors distinct
        /// ids, 1, 2, 3 and so on, in creation order.
        /// </summary>
        static int _lastId;

        public RestRpcRequest(string method, object parameters, string jsonRpc)
        {
            Method = method;
            Params = parameters;
            JsonRpc = jsonRpc;
            Id = Interlocked.Increment(ref _lastId);
        }

        [JsonProperty("jsonrpc")]
        public string JsonRpc { get; }

        [JsonProperty("method")]
        public string Method { get; }

        [JsonProperty("params")]
        public object Params { get; }

        [JsonProperty("id")]
        public int Id { get; }
    }
}
