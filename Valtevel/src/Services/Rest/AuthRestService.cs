/*
 * Wraps the three authentication calls of the RPC endpoint on top of the plain RestRpcService, so
 * a failed login never triggers another login. Login and RegisterTerminal send anonymous objects,
 * which select the base overload that adds no session id, and GetOperators opts out of it.
 * RegisterTerminal never raises the global events, and Login raises them unless told not to.
 */
using System.Threading.Tasks;
using Valtevel.Models.Rest.Auth;
using Valtevel.Models.RestRpc;
using Valtevel.Services.RestRpc;

namespace Valtevel.Services.Rest
{
    public class AuthRestService : RestRpcService
    {
		public const string LoginName = "login";
		public const string RegisterTerminalName = "register_terminal";
		public const string GetOperatorsName = "get_operators";

        public Task<RestResponse<AuthenticationRestResponse>> Login(string macaddr, bool sendEvents = true)
        {
            var parameters = new
            {
                macaddr,
                loadOttFromCache = true
            };

            return InvokeRestMethodAsync<AuthenticationRestResponse>(LoginName, parameters, sendEvents);
        }

		public Task<RestResponse<AuthenticationRestResponse>> RegisterTerminal(string username, string password, string macaddr)
		{
			var parameters = new
			{
				username,
				password,
				macaddr,
                loadOttFromCache = true
			};

            return InvokeRestMethodAsync<AuthenticationRestResponse>(RegisterTerminalName, parameters, false);
		}

		public Task<RestResponse<OperatorsRestResponse>> GetOperators()
		{
			return InvokeRestMethodAsync<OperatorsRestResponse>(GetOperatorsName, includeSessionId: false);
		}
	}
}
