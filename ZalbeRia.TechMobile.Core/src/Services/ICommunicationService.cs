using System;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.AppEntities;
using ZalbeRia.TechMobile.Core.Contracts.Messages;

namespace ZalbeRia.TechMobile.Core.Services
{
    public interface ICommunicationService
    {
        /// <summary>
        /// Callback-based form of the call; failed may be null, in which case errors are not
        /// reported to the caller.
        /// </summary>
        void Get<TRequest, TResponse>(TRequest request, Action<TResponse> succcessfull,
            Action<Error> failed = null) where TRequest : RequestBase;

        /// <summary>
        /// Sends a JSON-RPC request and returns the deserialized result.
        /// </summary>
        Task<TResponse> GetAsync<TRequest, TResponse>(TRequest request) where TRequest : RequestBase;

        /// <summary>
        /// Sends a request that is already serialized to the given endpoint, for replaying the
        /// offline queue.
        /// </summary>
        Task GetQueueAsync(string endpoint, string request);

        /// <summary>
        /// Switches the app offline after a lost connection and polls until the server answers.
        /// </summary>
        void GoOffline();

        /// <summary>
        /// Builds the JSON-RPC text for a request so it can be queued and sent later through
        /// GetQueueAsync.
        /// </summary>
        string PrepareSerializedRpcRequiest(RequestBase request);
    }
}
