using Newtonsoft.Json;

namespace Valtevel.Models.Analytics.Playlog
{
    /// <summary>
    /// What was watched: the channel and the span, in unix seconds.
    /// </summary>
    public class PlaylogModel
    {
        [JsonProperty("media_id")]
        public int MediaId { get; set; }

        [JsonProperty("start_time")]
        public long StartTime { get; set; }

        [JsonProperty("end_time")]
        public long EndTime { get; set; }
    }
}
