using System;
using Newtonsoft.Json.Linq;

namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    /// <summary>
    /// An error the server reported through a JSON-RPC error object.
    /// </summary>
    public class RpcException : Exception
    {
        public RpcException(int code, string message, JToken data = null) : base(message)
        {
            ErrorCode = code;
            RpcData = data;
        }

        public RpcException(RpcError error) : this(error.Code, error.Message, error.Data)
        {
        }

        public int ErrorCode { get; }

        public JToken RpcData { get; }
    }

    public class RpcParseException : RpcException
    {
        public RpcParseException(RpcError error) : base(error) { }
    }

    public class RpcInvalidRequestException : RpcException
    {
        public RpcInvalidRequestException(RpcError error) : base(error) { }
    }

    public class RpcMethodNotFoundException : RpcException
    {
        public RpcMethodNotFoundException(RpcError error) : base(error) { }
    }

    public class RpcInvalidParametersException : RpcException
    {
        public RpcInvalidParametersException(RpcError error) : base(error) { }
    }

    public class RpcInternalErrorException : RpcException
    {
        public RpcInternalErrorException(RpcError error) : base(error) { }
    }

    /// <summary>
    /// A server error outside the standard codes, or any error a service rethrows.
    /// </summary>
    public class RpcCustomException : RpcException
    {
        public RpcCustomException(RpcError error) : base(error) { }

        public string Title { get; set; }
    }

    /// <summary>
    /// The server could not be reached or gave no JSON-RPC answer; the app goes offline on it.
    /// </summary>
    public class RpcClientUnknownException : Exception
    {
        public RpcClientUnknownException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
