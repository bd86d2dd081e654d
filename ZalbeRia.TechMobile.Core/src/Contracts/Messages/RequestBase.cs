using System;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages
{
    /// <summary>
    /// Base of every request. The request object itself is sent as the JSON-RPC params, and
    /// Endpoint, the class name less "Request", is the method name.
    /// </summary>
    public abstract class RequestBase
    {
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public string Endpoint
        {
            get
            {
                var name = GetType().Name;
                return name.EndsWith("Request") ? name.Substring(0, name.Length - "Request".Length) : name;
            }
        }
    }
}
