using System;

namespace ZalbeRia.TechMobile.Core.AppEntities
{
    /// <summary>
    /// A failed call as the callback form of the communication service reports it.
    /// </summary>
    public class Error
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        /// <summary>
        /// The RpcError or the exception behind the failure.
        /// </summary>
        public object ErrorObject { get; set; }
    }
}
