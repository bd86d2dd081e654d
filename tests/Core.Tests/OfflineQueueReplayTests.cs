/*
 * Replays the offline queue against a local HTTP listener and checks that each stored payload
 * reaches the server unchanged and in insertion order. The test builds a fresh SQLite file and
 * registers the services the RPC and log code resolve through Mvx. It serializes three requests
 * with the same communication service the sync uses and stores them as OfflineQueue rows before
 * calling SyncOfflineQueueAsync. The listener refuses the middle call, so the assertions also show
 * that a refused request still leaves the queue and is still logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using SQLite.Net;
using SQLite.Net.Interop;
using Xunit;
using ZalbeRia.TechMobile.Core.Contracts.Messages;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using ZalbeRia.TechMobile.Core.Services.Offline;
using ZalbeRia.TechMobile.Core.Services.Online;

namespace Core.Tests
{
    public class OfflineQueueReplayTests
    {
        private class Platform : ISQLitePlatform { }

        [Fact]
        public async Task QueuedRequestsGoOutVerbatimInOrderAndLeaveTheQueue()
        {
            // Binding to port 0 lets the operating system pick a free port; the probe is stopped
            // right away so HttpListener can take that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            // Answers OK to everything but SetMilestone, which it refuses with an RPC error.
            var received = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // Runs on a background task and records each body re-serialized without whitespace, so
            // the first assertion compares content and order but not formatting.
            var server = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once the listener is closed at the end of the test, the pending wait throws
                    // and the loop returns.
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    var call = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                    received.Add(call.ToString(Newtonsoft.Json.Formatting.None));
                    var reply = (string)call["method"] == "SetMilestone"
                        ? new JObject { ["error"] = new JObject { ["code"] = -32009, ["message"] = "Milestone is read-only." } }
                        : new JObject { ["result"] = new JObject { ["Response"] = "OK" } };
                    reply["jsonrpc"] = "2.0";
                    // The reply carries the call's id so the client can pair it with its request.
                    reply["id"] = call["id"];
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(reply.ToString()));
                    context.Response.Close();
                }
            });

            Environment.SetEnvironmentVariable("TECHAPI_URL", baseUrl + "TECHAPI2/JSONRPC.ashx");
            // A new file name per run, so no queue rows or logs from an earlier run are present.
            var connection = new SQLiteConnection(new Platform(), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite"));
            new Database(connection).Init();
            var repository = new Repository(connection);
            Mvx.RegisterType<HttpClient>(() => new HttpClient());
            Mvx.RegisterType<ILogger, ConsoleLogger>();
            Mvx.RegisterSingleton<ILogService>(new LogServiceOffline(repository));
            var communication = new RpcCommunicationService();
            var sync = new SyncServiceOnline(repository, communication);

            // Three calls for the same reference; only the second is refused by the listener
            // above.
            RequestBase[] requests = { new CheckInToWorkOrderRequest { ReferenceID = "100101" }, new SetMilestoneRequest { ReferenceID = "100101" }, new SubmitCheckOutFormRequest { ReferenceID = "100101" } };
            // The same strings are stored in the queue and used as the expected bodies, so any
            // change the replay makes to them fails the first assertion.
            var payloads = requests.Select(communication.PrepareSerializedRpcRequiest).ToList();
            for (var i = 0; i < requests.Length; i++)
                await repository.InsertAsync(new OfflineQueue { Endpoint = requests[i].Endpoint, RequestPayload = payloads[i] });

            await sync.SyncOfflineQueueAsync();

            Assert.Equal(payloads.Select(p => JObject.Parse(p).ToString(Newtonsoft.Json.Formatting.None)), received);
            Assert.Empty(await repository.GetAllAsync<OfflineQueue>());
            // Logs are read back from the repository given to LogServiceOffline: one entry per
            // call, in order, the refused SetMilestone included.
            Assert.Equal(new[] { "CheckInToWorkOrder", "SetMilestone", "SubmitCheckOutForm" }, (await repository.GetAllAsync<Log>()).Select(x => x.Method));
            listener.Close();
            connection.Dispose();
        }
    }
}
