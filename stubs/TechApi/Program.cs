// Stand-in for the app's back end: a JSON-RPC 2.0 server on 127.0.0.1 (HttpListener), its state in memory, seeded from seed.json.
//
// In-process use (the phone and tests):
//   var server = TechApiServer.Start();   // Start(int port = 0, string seedPath = null): port 0 = a free one; seed.json beside the assembly
//   server.Url                            // the JSON-RPC endpoint, the value for TECHAPI_URL (any POST path is answered)
//   server.BaseUrl                        // http://127.0.0.1:PORT/ ; files are served by GET at BaseUrl + "files/<FileID>_<name>"
//   server.State                          // State.cs, what it knows and recorded; lock (server.State) while reading:
//       Techs (Status, Password, Skills, Profile), Sessions (tokens), PushDevices, AccessCodes, Outbox (mails), Logs,
//       WorkOrders (Status, Is* flags, StartServiceDate, EndServiceDate, CheckOutValues, Overages, TimeOnsiteMinutes,
//       Deliverables[].Status/FormValues, Milestones[].MilestoneValue/Comment, Files), Messages[].AckedBy, Alerts;
//       State.AddWorkOrder / AddMessage / AddAlert(json): add an item in the seed's shape (dates as offsets from now).
//   server.Stop();
// Command line: dotnet run --project stubs/TechApi [port]   prints "TechApi listening on <Url>" and runs until Ctrl+C.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TechApi
{
    public class TechApiServer
    {
        HttpListener _listener;
        Methods _methods;

        public State State { get; private set; }
        public string BaseUrl { get; private set; }
        public string Url => BaseUrl + "TECHAPI2/JSONRPC.ashx";

        public static TechApiServer Start(int port = 0, string seedPath = null)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new TechApiServer { BaseUrl = $"http://127.0.0.1:{port}/" };
            server.State = State.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            server._methods = new Methods(server.State, server.BaseUrl);
            server._listener = new HttpListener();
            server._listener.Prefixes.Add(server.BaseUrl);
            // A TECHAPI_URL naming localhost reaches the same port; without this prefix HttpListener answers it 404 and the app goes offline.
            server._listener.Prefixes.Add($"http://localhost:{port}/");
            server._listener.Start();
            Task.Run(server.Listen);
            return server;
        }

        public void Stop() => _listener.Close();

        async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                byte[] body;
                var type = "application/json; charset=utf-8";
                if (context.Request.HttpMethod == "GET")
                {
                    StoredFile file;
                    lock (State) file = State.WorkOrders.SelectMany(w => w.Files).FirstOrDefault(f => "/" + f.UrlPath == context.Request.Url.AbsolutePath);
                    if (file == null)
                    {
                        response.StatusCode = 404;
                        response.Close();
                        return;
                    }
                    body = file.Data;
                    var ext = Path.GetExtension(file.FileName).ToLowerInvariant();
                    type = ext == ".pdf" ? "application/pdf" : ext == ".txt" ? "text/plain" : ext == ".jpg" ? "image/jpeg" : ext == ".png" ? "image/png" : "application/octet-stream";
                }
                else
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = Encoding.UTF8.GetBytes(Answer(reader.ReadToEnd()).ToString(Formatting.None));
                }
                response.ContentType = type;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                response.Abort();
            }
        }

        JToken Answer(string text)
        {
            JToken request;
            try { request = JToken.ReadFrom(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None }); }
            catch (JsonException e) { return Reply(JValue.CreateNull(), "error", new JObject { ["code"] = -32700, ["message"] = "The request is not valid JSON: " + e.Message }); }
            return Call(request);
        }

        JObject Call(JToken request)
        {
            var id = (request as JObject)?["id"]?.DeepClone() ?? JValue.CreateNull();
            try
            {
                var name = (request as JObject)?["method"]?.ToString();
                if (string.IsNullOrEmpty(name)) throw new RpcFault(-32600, "The request names no method.");
                var method = typeof(Methods).GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly)
                    ?? throw new RpcFault(-32601, $"Method {name} is not supported.");
                var given = request["params"];
                var p = given as JObject ?? (given as JArray)?.FirstOrDefault() as JObject ?? new JObject();
                JToken result;
                lock (State) result = (JToken)method.Invoke(_methods, new object[] { p });
                return Reply(id, "result", result);
            }
            catch (Exception e)
            {
                var inner = (e as TargetInvocationException)?.InnerException ?? e;
                return Reply(id, "error", new JObject { ["code"] = (inner as RpcFault)?.Code ?? -32603, ["message"] = inner.Message });
            }
        }

        static JObject Reply(JToken id, string kind, JToken value) => new JObject { ["jsonrpc"] = "2.0", ["id"] = id, [kind] = value };
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = TechApiServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine($"TechApi listening on {server.Url}");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.Wait();
            server.Stop();
        }
    }
}
