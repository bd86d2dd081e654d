/*
 * Each test gets its own SQLite file in the temp folder, set up by Database.Init and used through
 * Repository, and Dispose deletes it. The tests cover offline work order lists and filters,
 * confirmation windows, reading the token when no user is stored, JSON-RPC error replies, document
 * downloads, job repetition after a failure, date ranges under another calendar, and digest
 * mapping. Registrations in the static Mvx container and the AutoMapper setup apply to the whole
 * process, so each test registers what it needs before calling the code under test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite.Net;
using SQLite.Net.Interop;
using Xunit;
using ZalbeRia.TechMobile.Core;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Infrastructure.Jobs;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.JsonRpc;
using ZalbeRia.TechMobile.Core.Services;

namespace Core.Tests
{
    public class CoreTests : IDisposable
    {
        private class Platform : ISQLitePlatform { }

        /// <summary>
        /// xUnit creates a new instance of this class for every test, and the GUID name keeps each
        /// test's database file separate.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        private readonly SQLiteConnection _connection;
        private readonly Repository _repository;

        public CoreTests()
        {
            _connection = new SQLiteConnection(new Platform(), _path);
            new Database(_connection).Init();
            _repository = new Repository(_connection);
        }

        public void Dispose()
        {
            _connection.Dispose();
            File.Delete(_path);
        }

        /// <summary>
        /// Orders are Assigned and assigned by default. Pass accepted: false to get an order that
        /// is still waiting for acceptance.
        /// </summary>
        private static WorkOrder Order(string id, DateTime serviceDate, bool accepted = true) =>
            new WorkOrder { ServerWorkOrderId = id, Status = WoStatus.Assigned, IsAssigned = true, IsAccepted = accepted, ServiceDate = serviceDate };

        [Fact]
        public async Task OfflineListsHoldTheStoredOrdersOfEachFilter()
        {
            // The four orders cover each list. Order 1 is accepted for today at noon, 2 is today
            // but not accepted, 3 is accepted for three days out, and 4 was checked in and out
            // today and is Complete.
            var done = Order("4", DateTime.Today.AddHours(9));
            done.IsCheckedIn = done.IsCheckedOut = true;
            done.Status = WoStatus.Complete;
            foreach (var order in new[] { Order("3", DateTime.Today.AddDays(3)), Order("1", DateTime.Today.AddHours(12)), Order("2", DateTime.Today.AddHours(12), false), done })
                await _repository.InsertAsync(order);

            var appContext = new ZalbeRia.TechMobile.Core.Domain.AppContext();
            var service = new WorkOrderServiceOffline(_repository, appContext, null);
            await service.SynchronizeAsync();

            // Only 1 is expected under Today, because 2 is not accepted and 4 is checked out. All
            // Active adds 3, which is later but still open. That makes a count of 2, expected both
            // in the ViewBag entry and in TotalOfflineWOs.
            Assert.Equal(new[] { "1" }, service.GetWorkOrdersByFilter("Today").Select(x => x.ServerWorkOrderId));
            Assert.Equal(new[] { "1", "3" }, service.GetWorkOrdersByFilter("All Active").Select(x => x.ServerWorkOrderId));
            Assert.Equal(2, (int)appContext.ViewBag["All Active"]);
            Assert.Equal(2, service.TotalOfflineWOs);
            Assert.Equal("Pending Acceptance", Order("2", DateTime.Today.AddHours(12), false).Filters);
            Assert.Equal("Payment Pending", done.Filters);
        }

        [Fact]
        public void ConfirmationGroupFollowsTheConfirmationWindows()
        {
            // At 20 hours ahead the order falls inside the 24-hour window. After that confirmation
            // it becomes None because it is still more than 4 hours out. Moving it to 3 hours
            // ahead makes the 4-hour confirmation due, and at 30 hours ahead no window is open
            // yet.
            var order = Order("5", DateTime.Now.AddHours(20));
            Assert.Equal(ConfirmationType.Confirm24, order.ConfirmationGroup);
            Assert.Contains("Pending Confirmations,All Active", order.Filters);
            order.IsConfirmed24Hour = true;
            Assert.Equal(ConfirmationType.None, order.ConfirmationGroup);
            order.ServiceDate = DateTime.Now.AddHours(3);
            Assert.True(order.IsConfirmable4);
            order.IsConfirmed4Hour = true;
            Assert.Equal(ConfirmationType.None, order.ConfirmationGroup);
            Assert.Equal(ConfirmationType.None, Order("6", DateTime.Now.AddHours(30)).ConfirmationGroup);
        }

        [Fact]
        public void WithNoStoredUserTheTokenReadsEmptyInsteadOfHanging()
        {
            Mvx.RegisterSingleton<IRepository>(_repository);
            // The read runs on a worker thread with a 5-second limit, so a read that blocks fails
            // the test instead of stalling the run. With no stored user it is expected to return
            // null.
            var read = Task.Run(() => new ZalbeRia.TechMobile.Core.Domain.AppContext().TokenId);
            Assert.True(read.Wait(5000));
            Assert.Null(read.Result);
        }

        [Fact]
        public async Task RpcErrorRepliesComeBackWithTheirMessageAndId()
        {
            Mvx.RegisterType<HttpClient>(() => new HttpClient());
            // Port 0 lets the OS choose a free loopback port. This listener is stopped straight
            // away so the HttpListener below can take that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var url = new Uri($"http://127.0.0.1:{((IPEndPoint)socket.LocalEndpoint).Port}/rpc/");
            socket.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add(url.ToString());
            listener.Start();
            var server = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var call = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                // The error message repeats the call's jsonrpc, method and UserName parameter, so
                // the expected text proves what the client sent. The code -32001 lies in the
                // JSON-RPC server-error range.
                var error = new JObject { ["code"] = -32001, ["message"] = $"{call["jsonrpc"]} {call["method"]} {call["params"]["UserName"]}" };
                var body = Encoding.UTF8.GetBytes(new JObject { ["jsonrpc"] = "2.0", ["id"] = call["id"], ["error"] = error }.ToString());
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            });

            var request = new GetTechStatusRequest { UserName = "jane" };
            var client = new RpcClient(url);
            var response = await client.SendRequestAsync(new RpcRequest(request.Id, request.Endpoint, request));
            await server;
            Assert.True(response.HasError);
            Assert.Equal("2.0 GetTechStatus jane", response.Error.Message);
            // The server copies the request id into its reply, and the client is expected to hand
            // it back together with the error. A custom code is expected to become
            // RpcCustomException, while InternalError has its own exception type.
            Assert.Equal(request.Id, (string)response.Id);
            Assert.IsType<RpcCustomException>(response.Error.CreateException());
            Assert.IsType<RpcInternalErrorException>(new RpcError(RpcErrorCode.InternalError, "Server failure").CreateException());
            listener.Close();
        }

        [Fact]
        public async Task DocumentsOfTheSameNameInTwoFoldersKeepTheirOwnFiles()
        {
            Mvx.RegisterType<HttpClient>(() => new HttpClient());
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)socket.LocalEndpoint).Port}/";
            socket.Stop();

            // Each file holds its own path.
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Answers every request with its own URL path. Once Close is called, GetContextAsync
            // throws and the loop ends.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath));
                    context.Response.Close();
                }
            });
            // Both records are named report.txt but sit in different folders. If one download
            // overwrote the other, both local files would hold the same path.
            foreach (var folder in new[] { "a", "b" })
                await _repository.InsertAsync(new WorkOrderFile { Url = url + folder + "/report.txt" });

            var store = new MvvmCross.Plugins.File.MvxFileStore(_path + ".files");
            await new DocumentService(_repository, store, store).SyncronizeAllDocumentsAsync(CancellationToken.None);
            listener.Close();

            var files = await _repository.GetAllAsync<WorkOrderFile>();
            // Each local file, found through the store's native path for its LocalFilePath, must
            // contain the path it was downloaded from.
            Assert.Equal(new[] { "/a/report.txt", "/b/report.txt" }, files.Select(f => File.ReadAllText(store.NativePath(f.LocalFilePath))));
            Directory.Delete(_path + ".files", true);
        }

        private class FailingOnceJob : Job
        {
            public int Runs;
            public override string GetName() => "FailingOnce";
            public override bool IsRepeatable() => true;
            public override int GetRepetitionIntervalTime() => 10;

            protected override void Execute(CancellationTokenSource token)
            {
                // The first run throws and the second cancels the token. The count reaches exactly
                // two only if the failure does not end the repetition.
                if (++Runs == 1) throw new InvalidOperationException("database is locked");
                token.Cancel();
            }
        }

        [Fact]
        public void ARepeatingJobRunsAgainAfterARunThatFailed()
        {
            Mvx.RegisterType<ILogger, ConsoleLogger>();
            var job = new FailingOnceJob();
            job.ExecuteJob();
            // ExecuteJob is expected to return only after the token is cancelled, with the failed
            // run included in the count.
            Assert.Equal(2, job.Runs);
        }

        [Fact]
        public void DateRangesReadTheirDatesAlikeOnADeviceOfAnotherCalendar()
        {
            var culture = CultureInfo.CurrentCulture;
            // The th-TH culture uses the Thai Buddhist calendar by default, so a parse that relies
            // on the current culture would read the year differently. The finally block restores
            // the original culture.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            var range = new DateTimeRange { StartDate = "05/01/2024", EndDate = "05/03/2024" };
            try
            {
                Assert.Equal(new DateTime(2024, 5, 1), range.StartDateTime);
                // The end is expected as the midnight after the written end date, while the start
                // stays at midnight of its own date.
                Assert.Equal(new DateTime(2024, 5, 4), range.EndDateTime);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ServerDigestsMapOntoWorkOrders()
        {
            Mapper.Initialize(config => config.AddProfile<AutoMapperProfile>());
            var digest = JsonConvert.DeserializeObject<WorkOrderDigestDto>(
                "{'WorkOrderID':'100101','TechID':'1001','ServiceDate':'2024-05-01T00:00:00.000','LatestServiceDate':'','lVL10Email':'pm@example.com','IsAccepted':true}");
            var order = Mapper.Map<WorkOrder>(digest);
            Assert.Equal("100101", order.ServerWorkOrderId);
            // The digest's midnight ServiceDate is expected to come out at 17:00 on the same day.
            // An empty LatestServiceDate is expected to become null, and WorkOrderID is expected
            // to map to ServerWorkOrderId.
            Assert.Equal(new DateTime(2024, 5, 1, 17, 0, 0), order.ServiceDate);
            Assert.Null(order.LatestServiceDate);
            Assert.Equal("pm@example.com", order.lVL10Email);
        }
    }
}
