/*
 * Makes the profile calls over JSON-RPC. Each method names the server method through a constant
 * and passes its parameters to the inherited InvokeRestMethodAsync, which returns the result
 * wrapped in a RestResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Valtevel.Models.RestRpc;
using Valtevel.Models.UserInfo;
using Valtevel.Services.RestRpc;

namespace Valtevel.Services.Rest
{
    public class UserInfoRestService : RestRpcReloginService
    {
        public const string GetProfilesName = "get_profiles";
        public const string UpdateProfileName = "update_profile";

        public Task<RestResponse<List<ProfileModel>>> GetProfiles()
        {
            // Takes no parameters, so only the method name is sent.
            return InvokeRestMethodAsync<List<ProfileModel>>(GetProfilesName);
        }

        public Task<RestResponse<ProfileModel>> UpdateProfile(int profileId, string password)
        {
            // The keys are the server's parameter names. The password is sent as passed, with no
            // trimming or change, so an empty string arrives empty.
            var parameters = new Dictionary<string, object>
            {
                { "profile_id", profileId },
                { "password", password }
            };

            return InvokeRestMethodAsync<ProfileModel>(UpdateProfileName, parameters);
        }
    }
}
