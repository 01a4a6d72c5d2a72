using Newtonsoft.Json;

namespace Valtevel.Models.UserInfo
{
    public class ProfileModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("age_limit")]
        public int AgeLimit { get; set; }

        /// <summary>
        /// The profile's PIN; empty when it has none.
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
