/*
 * The EPG result: a list of programmes plus the server's clock. The clock stays null when the
 * response leaves out now.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Valtevel.Models.Media;

namespace Valtevel.Models.Rest.Media
{
    public class EpgRestResponse
    {
        [JsonProperty("programs")]
        public List<ProgramModel> Programs { get; set; }

        /// <summary>
        /// The server's clock.
        /// </summary>
        [JsonProperty("now")]
        public DateTime? Now { get; set; }
    }
}
