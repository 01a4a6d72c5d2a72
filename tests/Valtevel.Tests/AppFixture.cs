using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valtevel.Tests
{
    /// <summary>The server stand-in on 127.0.0.1, one for the whole run.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Log is null, so requests print nothing; a test can point it at a writer for a while to
        /// see what the app called.
        /// </summary>
        public TvServer.Server Server { get; } = new TvServer.Server { Log = null };
        public string Url { get; }

        /// <summary>
        /// Port 0 makes the server pick a free loopback port itself.
        /// </summary>
        public ServerFixture() => Url = Server.Start(0);

        public void Dispose() => Server.Stop();
    }

    /// <summary>Passes requests on to the server stand-in; while Drop is set, that field is taken out of that method's results.</summary>
    public sealed class Relay : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Read into a local once per request, so a test can set or clear it between requests;
        /// while it is null, replies pass unchanged.
        /// </summary>
        public (string Method, string Field)? Drop;
        public string Url { get; }

        public Relay(string server)
        {
            // Binding port 0 yields a free port number; the probe is released so that HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Url = $"http://127.0.0.1:{port}/mobile";
            var client = new HttpClient();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException) { return; }
                    var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                    var reply = JObject.Parse(await (await client.PostAsync(server, new StringContent(body))).Content.ReadAsStringAsync());
                    var drop = Drop;
                    // Only a reply whose result is a JSON object loses the field; error replies
                    // and array results pass as they came.
                    if (drop != null && (string)JObject.Parse(body)["method"] == drop.Value.Method)
                        (reply["result"] as JObject)?.Remove(drop.Value.Field);
                    var bytes = Encoding.UTF8.GetBytes(reply.ToString());
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => _listener.Close();
    }

    [CollectionDefinition("app")]
    public sealed class AppCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>Starts the app on the host's phone stand-in, as a user would, against the server stand-in.</summary>
    [Collection("app")]
    public abstract class AppTest
    {
        protected readonly ServerFixture Fixture;
        /// <summary>
        /// A new folder for each test instance, so a stored session or favourites from one test
        /// never reach another.
        /// </summary>
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "valtevel-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Mail folder handed to the next Launch; while it is null, sign-up reports that mail isn't
        /// configured (see Job3).
        /// </summary>
        protected string Outbox;

        protected AppTest(ServerFixture fixture) => Fixture = fixture;

        /// <summary>Launches (or relaunches) the app on this test's own data folder.</summary>
        protected Phone Launch(string server = null) =>
            Phone.Start(new PhoneOptions { DataDir = DataDir, Outbox = Outbox, Server = server ?? Fixture.Url });

        /// <summary>
        /// The default credentials match a user in the server's data; this fills the form and taps
        /// Войти without waiting for the result.
        /// </summary>
        protected Phone SignIn(string login = "ivan", string password = "ivan123")
        {
            var phone = Launch();
            phone.Do("type Логин=" + login);
            phone.Do("type Пароль=" + password);
            phone.Do("tap Войти");
            return phone;
        }
    }
}
