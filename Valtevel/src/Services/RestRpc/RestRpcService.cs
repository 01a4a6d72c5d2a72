/*
 * Base of every RPC service: it builds a request from a method name and parameters, posts it as
 * JSON to Config.RestRpcUrl, and wraps the reply in a RestResponse. RepeatRequest repeats that
 * call while the overridable OnRequestRepeatAsync agrees, then raises the static success or error
 * event once for the final outcome. The session id is one static value shared by all services; the
 * parameter overloads add it when set, and SetSessionId is the only way to change it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Valtevel.Models.RestRpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valtevel.Services.RestRpc
{
    public abstract class RestRpcService
    {
        /// <summary>
        /// Applied to every HttpClient; a request exceeding 20 seconds ends in a
        /// TaskCanceledException, which is then reported as RequestTimeout and so is retryable.
        /// </summary>
        readonly TimeSpan DefaultTimeout = new TimeSpan(0, 0, 20);

        public delegate void RequestErrorDelegate(RestRpcRequest request, RestRpcError error, HttpStatusCode statusCode);
        public delegate void RequestSuccessDelegate(RestRpcRequest request, HttpStatusCode statusCode);
        public delegate void SessionIdChangedDelegate(string oldSessionId, string newSessionId);

        public static event RequestErrorDelegate RequestError;
        public static event RequestSuccessDelegate RequestSuccess;

        public static event SessionIdChangedDelegate SessionIdChanged;

        const string RpcContentType = "text/javascript";

        public const int MaxRepeatCount = 3;
        public const string SessionIdKey = "session_id";

        public static string SessionId { get; private set; }

        /// <summary>
        /// Builds a failed result with no parsed body, so callers must read Response through a null
        /// check.
        /// </summary>
        RestResponse<TResult> CreateErrorResponse<TResult>(HttpStatusCode statusCode, bool isSuccess)
            where TResult : class
        {
            return new RestResponse<TResult>(null, statusCode, isSuccess);
        }

        async Task<RestResponse<TResult>> InvokeRpcAsync<TResult>(RestRpcRequest request)
            where TResult : class
        {
            var httpClient = new HttpClient()
            {
                Timeout = DefaultTimeout
            };

            var serializedMessage = JsonConvert.SerializeObject(request);

            HttpResponseMessage httpResult;

            try
            {
                httpResult = await httpClient.PostAsync(
					Config.RestRpcUrl, 
                    new StringContent(serializedMessage, Encoding.UTF8, RpcContentType));
            }
            catch (Exception ex) when (ex is WebException || ex is TaskCanceledException || ex is IOException || ex is HttpRequestException)
            {
                return CreateErrorResponse<TResult>(HttpStatusCode.RequestTimeout, false);
            }
           
            if (httpResult.IsSuccessStatusCode)
            {
                var content = await httpResult.Content.ReadAsStringAsync();

                RestRpcResponse<TResult> result;
                try
                {
                    // A 2xx reply can still carry an RPC-level error in its body, which is why
                    // success is decided from the parsed Error and not from the HTTP status alone.
                    result = JsonConvert.DeserializeObject<RestRpcResponse<TResult>>(content);
                }
                catch (JsonException)
                {
                    result = null;
                }
                // An empty or unreadable body is a failed call, not a crash.
                var isSuccess = result != null && result.Error == null;
                return new RestResponse<TResult>(result, httpResult.StatusCode, isSuccess);
            }

            return CreateErrorResponse<TResult>(httpResult.StatusCode, false);
        }

        /// <summary>
        /// This overload sends the parameters object as given and never adds the session id.
        /// </summary>
        protected Task<RestResponse<TResult>> InvokeRestMethodAsync<TResult>(
            string methodName,
            object parameters,
            bool sendEvents = true)
            where TResult : class
        {
            var request = new RestRpcRequest(methodName, parameters, "2.0");

            return RepeatRequest(() => InvokeRpcAsync<TResult>(request), request, sendEvents);
        }

        protected Task<RestResponse<TResult>> InvokeRestMethodAsync<TResult>(
            string methodName,
            JObject parameters,
            bool includeSessionId = true,
            bool sendEvents = true)
            where TResult : class
        {
            // Mutates the caller's JObject; JObject.Add throws if session_id is already present,
            // so callers must not add it themselves.
            if (!string.IsNullOrEmpty(SessionId) & includeSessionId)
            {
                parameters.Add(SessionIdKey, SessionId);
            }


            var request = new RestRpcRequest(methodName, parameters, "2.0");

            return RepeatRequest(() => InvokeRpcAsync<TResult>(request), request, sendEvents);
        }

        protected Task<RestResponse<TResult>> InvokeRestMethodAsync<TResult>(
            string methodName,
            IDictionary<string, object> parameters,
            bool includeSessionId = true,
            bool sendEvents = true)
            where TResult : class
        {
            // Same rule as the JObject overload: the caller's dictionary gains session_id, and
            // IDictionary.Add throws on a duplicate key.
            if (!string.IsNullOrEmpty(SessionId) & includeSessionId)
            {
                parameters.Add(SessionIdKey, SessionId);
            }

            var request = new RestRpcRequest(methodName, parameters, "2.0");

            return RepeatRequest(() => InvokeRpcAsync<TResult>(request), request, sendEvents);
        }

        protected Task<RestResponse<TResult>> InvokeRestMethodAsync<TResult>(
            string methodName,
            bool includeSessionId = true,
            bool sendEvents = true)
            where TResult : class
        {
            // With no session id, or with it excluded, the request carries an empty parameter set.
            var parameters = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(SessionId) & includeSessionId)
            {
                parameters.Add(SessionIdKey, SessionId);
            }

            var request = new RestRpcRequest(methodName, parameters, "2.0");

            return RepeatRequest(() => InvokeRpcAsync<TResult>(request), request, sendEvents);
        }

        /// <summary>
        /// The invoker closes over the same request object on every pass, so parameter changes made
        /// by OnRequestRepeatAsync reach the next attempt. Under the default rule with repeated
        /// timeouts, indexes 0, 1 and 2 each allow a retry and index 3 stops, giving at most four
        /// attempts.
        /// </summary>
        protected virtual async Task<RestResponse<TResult>> RepeatRequest<TResult>(
            Func<Task<RestResponse<TResult>>> invoker,
            RestRpcRequest request,
            bool sendEvents)
            where TResult : class
        {
            var repeatIndex = 0;
            RestResponse<TResult> response;

            while (true)
            {
                var result = await invoker();

                if (result.IsSuccess)
                {
                    response = result;
                    break;
                }

                // Response is null when the call failed before a body was parsed, so the error
                // passed on is null too.
                var repeat = await OnRequestRepeatAsync(
                    repeatIndex,
                    result.StatusCode,
                    request,
                    result.Response?.Error);

                if (!repeat)
                {
                    response = result;
                    break;
                }

                repeatIndex++;
            }

            if (sendEvents)
            {
                if (response.IsSuccess)
                {
                    RequestSuccess?.Invoke(request, response.StatusCode);
                }
                else
                {
                    RequestError?.Invoke(request, response.Response?.Error, response.StatusCode);
                }
            }

            return response;
        }

        protected virtual bool OnRequestRepeat(int index, HttpStatusCode statusCode, RestRpcRequest request, RestRpcError error)
        {
            // Retries only RequestTimeout, which includes the transport failures InvokeRpcAsync
            // maps to it; RPC errors in a 2xx reply are not retried here.
            return index < MaxRepeatCount && statusCode == HttpStatusCode.RequestTimeout;
        }

        protected virtual Task<bool> OnRequestRepeatAsync(int index, HttpStatusCode statusCode, RestRpcRequest request, RestRpcError error)
        {
            return Task.FromResult(OnRequestRepeat(index, statusCode, request, error));
        }

        /// <summary>
        /// Raises SessionIdChanged on every call, even when the new value equals the old one.
        /// </summary>
        public static void SetSessionId(string sessionId)
        {
            var oldSessionId = SessionId;
            SessionId = sessionId;
            SessionIdChanged?.Invoke(oldSessionId, sessionId);
        }
    }
}
