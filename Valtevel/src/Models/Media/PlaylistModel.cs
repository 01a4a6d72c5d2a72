using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valtevel.Models.Media
{
    /// <summary>
    /// A category: its channels are the ids in Items.
    /// </summary>
    public class PlaylistModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }

        [JsonProperty("items")]
        public List<int> Items { get; set; }
    }
}
