/*
 * The operator list result. SelectedOperatorId is nullable, so a missing or null
 * selected_operator_id becomes null rather than zero.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Valtevel.Models.Operators;

namespace Valtevel.Models.Rest.Auth
{
    public class OperatorsRestResponse
    {
        [JsonProperty("operators")]
        public List<OperatorModel> Operators { get; set; }

        [JsonProperty("selected_operator_id")]
        public int? SelectedOperatorId { get; set; }
    }
}
