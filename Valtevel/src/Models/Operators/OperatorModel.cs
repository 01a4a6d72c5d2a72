/*
 * An entry of OperatorsRestResponse: a numeric id and a display name.
 */
using Newtonsoft.Json;

namespace Valtevel.Models.Operators
{
    public class OperatorModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
