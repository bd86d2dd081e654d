/*
 * Holds the JSON-RPC protocol version string, "2.0" per that specification.
 */
namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    public static class JsonRpcContants
    {
        public const string JsonRpcVersion = "2.0";
    }
}
