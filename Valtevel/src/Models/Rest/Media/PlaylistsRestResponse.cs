/*
 * The playlists result: categories and channels together. Each id in a PlaylistModel's Items
 * refers to a MedialistModel.Id in Medialist.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Valtevel.Models.Media;

namespace Valtevel.Models.Rest.Media
{
    public class PlaylistsRestResponse
    {
        [JsonProperty("playlists")]
        public List<PlaylistModel> Playlists { get; set; }

        [JsonProperty("medialist")]
        public List<MedialistModel> Medialist { get; set; }
    }
}
