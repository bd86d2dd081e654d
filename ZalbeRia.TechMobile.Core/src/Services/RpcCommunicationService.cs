/*
 * Sends JSON-RPC requests and reports the outcome in two styles: Get hands results to success and
 * failure callbacks, while GetAsync and GetQueueAsync await the call, log the request, the
 * response and the elapsed time, and raise exceptions for error responses. Each typed request is
 * wrapped in an RpcRequest envelope built from its Id and Endpoint, which
 * PrepareSerializedRpcRequiest also returns as text. An empty result in GetAsync switches the app
 * offline through GoOffline.
 */
using System;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.AppEntities;
using ZalbeRia.TechMobile.Core.Contracts.Messages;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Infrastructure.Jobs;
using ZalbeRia.TechMobile.Core.JsonRpc;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class RpcCommunicationService : ICommunicationService
    {
        private readonly RpcClient _client;
        /// <summary>
        /// Both services are resolved from the container on every access instead of being stored.
        /// </summary>
        private ILogService LogService => Mvx.Resolve<ILogService>();
        private IAppContext _appContext => Mvx.Resolve<IAppContext>();
        private readonly string _urlBase = "https://www5.workorders.example/TECHAPI2/JSONRPC.ashx";

        public RpcCommunicationService()
        {
            // The environment variable wins when set; a value that is not a valid URI makes the
            // Uri constructor throw, so the service cannot be created.
            var finalUrl = Environment.GetEnvironmentVariable("TECHAPI_URL") ?? _urlBase;
            _client = new RpcClient(new Uri(finalUrl));
        }

        /// <summary>
        /// Returns as soon as the request starts, and the callbacks run later from the
        /// continuation. Each failure (an error response, an empty result or an exception) becomes
        /// an Error passed to failed, and is dropped when failed is null.
        /// </summary>
        public void Get<TRequest, TResponse>(TRequest request, Action<TResponse> succcessfull, Action<Error> failed = null) where TRequest : RequestBase
        {
            _client.SendRequestAsync(new RpcRequest(request.Id, request.Endpoint, request)).ContinueWith(task =>
            {
                try
                {
                    // Reading Result rethrows a faulted send, which the catch below reports as a
                    // communication error.
                    var taskResult = task.Result;
                    if (taskResult.HasError)
                    {
                        failed?.Invoke(new Error
                        {
                            Title = "Response Error",
                            Message = taskResult.Error.Message,
                            ErrorObject = taskResult.Error
                        });
                        return;
                    }

                    // A result that converts to null counts as an empty response, not as a
                    // success.
                    var result = taskResult.Result.ToObject<TResponse>();
                    if (result != null) succcessfull(result);
                    else failed?.Invoke(new Error
                    {
                        Title = "Communication Error",
                        Message = "Response is empty."
                    });
                }
                catch (Exception exception)
                {
                    failed?.Invoke(new Error
                    {
                        Title = "Communication Error (Exception)",
                        Message = exception.Message,
                        Exception = exception,
                        ErrorObject = exception
                    });
                }
            });
        }

        /// <summary>
        /// Error responses and most exceptions reach the caller. Only RpcClientUnknownException is
        /// caught, including the one raised here for an empty result; it switches the app offline
        /// and returns default(TResponse).
        /// </summary>
        public async Task<TResponse> GetAsync<TRequest, TResponse>(TRequest request) where TRequest : RequestBase
        {
            try
            {
                // Serialized before sending, so the log holds the exact envelope.
                Log log = new Log
                {
                    CreatedAt = DateTime.Now,
                    Method = request.Endpoint,
                    RequestPayload = PrepareSerializedRpcRequiest(request)
                };

                var response = await _client.SendRequestAsync(new RpcRequest(request.Id, request.Endpoint, request));

                // Local clock difference: created at 10:00:00.200 and answered at 10:00:01.450
                // gives 1.25 seconds.
                log.Duration = DateTime.Now - log.CreatedAt;
                log.ResponsePayload = JsonConvert.SerializeObject(response.Result);
                await LogService.InsertAsync(log);

                // Set for any reply, including an error reply, because it comes before the
                // HasError check.
                _appContext.LastSyncDateUtc = DateTime.UtcNow;

                if (response.HasError)
                {
                    throw new RpcCustomException(response.Error)
                    {
                        Title = "Response Error"
                    };
                }

                var result = response.Result.ToObject<TResponse>();
                if (result == null)
                    throw new RpcClientUnknownException("Response is empty.");
                return result;
            }
            catch (RpcClientUnknownException)
            {
                GoOffline();
                return default(TResponse);
            }
        }

        /// <summary>
        /// Acts only on an online-to-offline transition, so repeated calls while offline publish no
        /// more messages and start no more jobs.
        /// </summary>
        public void GoOffline()
        {
            if (Mvx.Resolve<IAppContext>().IsOnline)
            {
                Mvx.Resolve<IAppContext>().IsOnline = false;
                Mvx.Resolve<IMvxMessenger>().Publish(new ConnectivityStateMessage(false));
                Mvx.Resolve<JobManager>().Run<ConnectivityJob>();
            }
        }

        /// <summary>
        /// Sends an already serialized request and logs it like GetAsync. It does not update
        /// LastSyncDateUtc and catches nothing, so error and empty responses both reach the caller
        /// as exceptions.
        /// </summary>
        public async Task GetQueueAsync(string endpoint, string request)
        {
            Log log = new Log
            {
                CreatedAt = DateTime.Now,
                Method = endpoint,
                RequestPayload = request
            };

            var response = await _client.SendQueueRequestAsync(request);

            log.Duration = DateTime.Now - log.CreatedAt;
            log.ResponsePayload = JsonConvert.SerializeObject(response.Result);
            await LogService.InsertAsync(log);

            if (response.HasError)
            {
                throw new RpcCustomException(response.Error)
                {
                    Title = "Response Error"
                };
            }

            if (response.Result == null)
                throw new RpcClientUnknownException("Response is empty.");
        }

        /// <summary>
        /// Builds the same envelope that Get and GetAsync send, as text that can be stored and sent
        /// later as a raw request.
        /// </summary>
        public string PrepareSerializedRpcRequiest(RequestBase request)
        {
            return JsonConvert.SerializeObject(new RpcRequest(request.Id, request.Endpoint, request));
        }
    }
}
