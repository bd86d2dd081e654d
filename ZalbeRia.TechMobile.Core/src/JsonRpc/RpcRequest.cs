using Newtonsoft.Json;

namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    /// <summary>
    /// A JSON-RPC 2.0 request envelope; the parameters object is sent as it is.
    /// </summary>
    public class RpcRequest
    {
        public RpcRequest(object id, string method, object parameters)
        {
            Id = id;
            Method = method;
            Params = parameters;
        }

        [JsonProperty("jsonrpc")]
        public string JsonRpcVersion => JsonRpcContants.JsonRpcVersion;

        [JsonProperty("id")]
        public object Id { get; }

        [JsonProperty("method")]
        public string Method { get; }

        [JsonProperty("params")]
        public object Params { get; }
    }
}
