using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace ZalbeRia.TechMobile.Core.JsonRpc
{
    /// <summary>
    /// Posts JSON-RPC requests to one endpoint. A JSON-RPC error comes back in the response;
    /// anything that is not a JSON-RPC answer throws RpcClientUnknownException.
    /// </summary>
    public class RpcClient
    {
        private readonly Uri _url;

        public RpcClient(Uri url)
        {
            _url = url;
        }

        public Task<RpcResponse> SendRequestAsync(RpcRequest request)
        {
            return SendQueueRequestAsync(JsonConvert.SerializeObject(request));
        }

        /// <summary>
        /// Posts an already serialized request as it is.
        /// </summary>
        public async Task<RpcResponse> SendQueueRequestAsync(string serializedRequest)
        {
            try
            {
                // The HttpClient is resolved at send time, since the app registers it after
                // the communication service is built.
                var content = new StringContent(serializedRequest, Encoding.UTF8, "application/json");
                using (var reply = await Mvx.Resolve<HttpClient>().PostAsync(_url, content))
                {
                    var response = JsonConvert.DeserializeObject<RpcResponse>(await reply.Content.ReadAsStringAsync());
                    if (response?.Result == null && response?.Error == null)
                        throw new RpcClientUnknownException($"No JSON-RPC answer (HTTP {(int)reply.StatusCode}).");
                    return response;
                }
            }
            catch (Exception e) when (!(e is RpcClientUnknownException))
            {
                throw new RpcClientUnknownException(e.Message, e);
            }
        }
    }
}
