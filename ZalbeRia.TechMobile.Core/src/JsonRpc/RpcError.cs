using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    /// <summary>
    /// Represents a JSON-RPC 2.0 error object.
    /// </summary>
    [JsonObject]
    public class RpcError
    {
        /// <summary>
        /// Creates a new instance of <see cref="RpcError"/>. This constructor is intended for the serializer only.
        /// </summary>
        [JsonConstructor]
        private RpcError()
        {
            // parameterless constructor for serializer only
        }

        /// <summary>
        /// Creates a new instance of <see cref="RpcError"/>.
        /// </summary>
        /// <param name="exception">The exception to derive the RPC error from.</param>
        /// <param name="showServerExceptions">Whether or not to show server exceptions.</param>
        public RpcError(RpcException exception, bool showServerExceptions)
        {
            // The exception supplies code, message and data, so null is rejected before any field
            // is read.
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            Code = exception.ErrorCode;
            Message = GetErrorMessage(exception, showServerExceptions);
            Data = exception.RpcData;
        }

        /// <summary>
        /// Creates a new instance of <see cref="RpcError"/>.
        /// </summary>
        /// <param name="code">A number that indicates the error type that occurred.</param>
        /// <param name="message">A string providing a short description of the error.</param>
        /// <param name="data">A primitive, structured value that contains additional information about the error.</param>
        public RpcError(RpcErrorCode code, string message, JToken data = null)
            : this((int) code, message, data)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="RpcError"/>.
        /// </summary>
        /// <param name="code">A number that indicates the error type that occurred.</param>
        /// <param name="message">A string providing a short description of the error.</param>
        /// <param name="data">A primitive, structured value that contains additional information about the error.</param>
        public RpcError(int code, string message, JToken data = null)
        {
            // Whitespace-only messages are rejected too, reported as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentNullException("message");
            }

            Code = code;
            Message = message;
            Data = data;
        }

        /// <summary>
        /// A number that indicates the error type that occurred.
        /// </summary>
        [JsonProperty("code", Required = Required.Default)]
        public int Code { get; set; }

        /// <summary>
        /// A list of nested errors that occurred in methods called by the server.
        /// </summary>
        [JsonProperty("errors", Required = Required.Default)]
        public List<RpcError> Errors { get; set; }

        /// <summary>
        /// The exception type (name) that occurred in the method called by the server.
        /// </summary>
        [JsonProperty("name", Required = Required.Default)]
        public string Name { get; set; }

        /// <summary>
        /// A string providing a short description of the error.
        /// </summary>
        [JsonProperty("message", Required = Required.Default)]
        public string Message { get; set; }

        /// <summary>
        /// A primitive, structured value that contains additional information about the error.
        /// </summary>
        [JsonProperty("data")]
        public JToken Data { get; set; }
        #region <Helpers>

        /// <summary>
        /// Creates an <see cref="RpcException"/> based on the error.
        /// </summary>
        /// <returns>the <see cref="RpcException"/> based on the error.</returns>
        public RpcException CreateException()
        {
            // Maps the numeric code back to a typed exception; any code outside the known set
            // becomes an RpcCustomException.
            switch ((RpcErrorCode) Code)
            {
                case RpcErrorCode.ParseError:
                    return new RpcParseException(this);
                case RpcErrorCode.InvalidRequest:
                    return new RpcInvalidRequestException(this);
                case RpcErrorCode.MethodNotFound:
                    return new RpcMethodNotFoundException(this);
                case RpcErrorCode.InvalidParams:
                    return new RpcInvalidParametersException(this);
                case RpcErrorCode.InternalError:
                    return new RpcInternalErrorException(this);
                default:
                    return new RpcCustomException(this);
            }
        }

        /// <summary>
        /// Gets the error message of an exception.
        /// </summary>
        /// <param name="exception">The exception to retrieve the message from.</param>
        /// <param name="showServerExceptions">Whether or not to show server exceptions.</param>
        /// <returns>The error message.</returns>
        private static string GetErrorMessage(Exception exception, bool showServerExceptions)
        {
            var message = exception.Message;

            // Inner messages are appended only when showServerExceptions is set; recursion walks
            // the whole inner chain, joining each with a tab.
            if (showServerExceptions && exception.InnerException != null)
            {
                message += "\tInner Exception: " + GetErrorMessage(exception.InnerException, showServerExceptions);
            }

            return message;
        }

        #endregion
    }
}
