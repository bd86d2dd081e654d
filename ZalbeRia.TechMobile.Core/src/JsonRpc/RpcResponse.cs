using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    /// <summary>
    /// A JSON-RPC 2.0 response envelope: Result on success, Error otherwise.
    /// </summary>
    public class RpcResponse
    {
        [JsonProperty("id")]
        public JToken Id { get; set; }

        [JsonProperty("result")]
        public JToken Result { get; set; }

        [JsonProperty("error")]
        public RpcError Error { get; set; }

        [JsonIgnore]
        public bool HasError => Error != null;
    }
}
