/*
 * Holds one EPG entry from JSON. ProgramListModel.Update compares Start and Stop with the current
 * time to set the live and archive marks and the progress.
 */
using System;
using Newtonsoft.Json;

namespace Valtevel.Models.Media
{
    public class ProgramModel
    {
        [JsonProperty("start")]
        public DateTime Start { get; set; }

        [JsonProperty("stop")]
        public DateTime Stop { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
