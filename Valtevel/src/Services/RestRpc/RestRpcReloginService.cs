/*
 * Adds one automatic re-login on top of RestRpcService's timeout retries. When a call fails with
 * an authentication error on its first attempt, it logs in again with the stored device id and
 * publishes the new session id. It then patches that id into the pending request so RepeatRequest
 * resends it.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Valtevel.Enums.Rest;
using Valtevel.Models.Rest.Auth;
using Valtevel.Models.RestRpc;
using Valtevel.Services.Rest;
using Valtevel.Services.Storages;

namespace Valtevel.Services.RestRpc
{
    public abstract class RestRpcReloginService : RestRpcService
    {
        /// <summary>
        /// Compared with the zero-based repeat index, so re-login happens only after the first
        /// attempt; a second authentication failure falls back to the base timeout rule.
        /// </summary>
        const int MaxAuthRepeatCount = 1;

        readonly AuthRestService _authRestService;
        readonly UserInfoStorage _userInfoStorage;

        protected RestRpcReloginService()
        {
            // Both services must be registered in the FreshIOC container before any subclass is
            // constructed.
            _authRestService = FreshIOC.Container.Resolve<AuthRestService>();
            _userInfoStorage = FreshIOC.Container.Resolve<UserInfoStorage>();
        }

        protected override async Task<bool> OnRequestRepeatAsync(int index, HttpStatusCode statusCode, RestRpcRequest request, RestRpcError error)
        {
            var baseResult = await base.OnRequestRepeatAsync(index, statusCode, request, error);

            if (error?.CodeName == RestErrorCodes.AuthenticationFailure && index < MaxAuthRepeatCount)
            {
                var loginResponse = await _authRestService.Login(_userInfoStorage.DeviceId, false);

                if (loginResponse.IsSuccess)
                {
                    SetSessionId(loginResponse.Response.Result.SessionId);
                    // The retried request still holds the session id it was built with.
                    if (request.Params is IDictionary<string, object> parameters)
                    {
                        parameters[SessionIdKey] = SessionId;
                    }
                    else if (request.Params is JObject jparameters)
                    {
                        jparameters[SessionIdKey] = SessionId;
                    }
                    return true;
                }
            }

            return baseResult;
        }
    }
}
