/*
 * Holds one channel as the server's JSON sends it. Newtonsoft maps each snake_case key to its
 * property; a key that is absent leaves the default, null for strings and zero for ints.
 */
using Newtonsoft.Json;

namespace Valtevel.Models.Media
{
    /// <summary>
    /// A channel.
    /// </summary>
    public class MedialistModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }

        [JsonProperty("mrl")]
        public string Mrl { get; set; }

        [JsonProperty("timeshift_url")]
        public string TimeshiftUrl { get; set; }

        [JsonProperty("age_limit")]
        public int AgeLimit { get; set; }
    }
}
