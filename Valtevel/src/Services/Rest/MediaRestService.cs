/*
 * Fetches the playlist and programme-guide data through the re-login base. Both calls retry once
 * after an authentication failure and carry the current session id when one is set.
 */
using System;
using System.Threading.Tasks;
using Valtevel.Models.Rest.Media;
using Valtevel.Models.RestRpc;
using Valtevel.Services.RestRpc;
using Newtonsoft.Json.Linq;

namespace Valtevel.Services.Rest
{
    public class MediaRestService : RestRpcReloginService
    {
        public const string GetPlaylistName = "get_playlists";
        public const string GetEpgName = "get_epg";

        public Task<RestResponse<PlaylistsRestResponse>> GetPlaylist()
        {
            return InvokeRestMethodAsync<PlaylistsRestResponse>(GetPlaylistName);
        }

        public Task<RestResponse<EpgRestResponse>> GetEpg(
            int channelId,
            DateTime? start = null,
            DateTime? stop = null,
            int? limit = null)
        {
            // Converts to UTC and then adds three hours; e.g. 12:00 local on a UTC+1 device
            // becomes 11:00 UTC and is sent as 14:00.
            start = start?.ToUniversalTime().Add(new TimeSpan(3,0,0));
            stop = stop?.ToUniversalTime().Add(new TimeSpan(3,0,0));

			var parameters = new JObject
            {
                { "media_id", channelId }
            };

            // Only arguments that were given become keys, so an omitted bound is absent rather
            // than null.
            if (start.HasValue)
            {
                parameters.Add("start", start);
            }

            if (stop.HasValue)
            {
                parameters.Add("stop", stop);
            }

            if (limit.HasValue)
            {
                parameters.Add("limit", limit);
            }

			return InvokeRestMethodAsync<EpgRestResponse>(GetEpgName, parameters);
        }
    }
}
