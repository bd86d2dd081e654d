/*
 * Error codes matching the reserved codes defined by the JSON-RPC 2.0 specification.
 */
namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    public enum RpcErrorCode
    {
        ParseError = -32700,
        InvalidRequest = -32600,
        MethodNotFound = -32601,
        InvalidParams = -32602,
        InternalError = -32603
    }
}
