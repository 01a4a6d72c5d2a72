/*
 * Wraps the outcome of one RPC call: the parsed JSON-RPC body, the HTTP status and a success flag.
 * All three are fixed at construction and cannot change.
 */
using System.Net;

namespace Valtevel.Models.RestRpc
{
    public class RestResponse<T>
    {
        public RestResponse(RestRpcResponse<T> response, HttpStatusCode statusCode, bool isSuccess)
        {
            Response = response;
            StatusCode = statusCode;
            IsSuccess = isSuccess;
        }

        public RestRpcResponse<T> Response { get; }

        public HttpStatusCode StatusCode { get; }

        public bool IsSuccess { get; }
    }
}
