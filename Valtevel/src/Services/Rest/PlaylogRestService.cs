/*
 * Sends the collected playlog entries with the client's current time as a Unix timestamp. It uses
 * the dictionary overload, so session_id is added to that same dictionary when a session exists.
 */
using System.Threading.Tasks;
using Valtevel.Models.Analytics.Playlog;
using Valtevel.Models.Rest.Playlog;
using Valtevel.Models.RestRpc;
using Valtevel.Services.RestRpc;
using System;
using System.Collections.Generic;
using Rg.Forms.Extensions.System;

namespace Valtevel.Services.Rest
{
    public class PlaylogRestService : RestRpcReloginService
	{
		public const string ReportPlaylogName = "report_playlog";

        public Task<RestResponse<ReportPlaylogResponse>> ReportPlaylog(IEnumerable<PlaylogModel> playlogs, DateTime currentDateTime)
		{
			var parameters = new Dictionary<string, object>
			{
				{ "time", currentDateTime.ToUnixTimestamp() },
				{ "playlogs", playlogs }
			};

			return InvokeRestMethodAsync<ReportPlaylogResponse>(ReportPlaylogName, parameters);
		}
	}
}
