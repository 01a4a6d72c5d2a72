// Stand-in for the operator's JSON-RPC 2.0 server (not part of the product): answers the methods the
// Valtevel app calls (see its Services/Rest) from data.json, keeping sessions, terminals, changed PINs
// and reported playlogs in memory. Written from the app's requests and models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TvServer
{
    /// <summary>
    /// Serves JSON-RPC 2.0 over HttpListener on 127.0.0.1. Each request body is parsed and
    /// dispatched by method name under one lock. The reply is HTTP 200 with either a result or an
    /// error object holding a code and a message. Users, profiles, operators, categories and
    /// channels come from a snake_case JSON file read once at construction. Sessions, registered
    /// terminals, PIN changes and reported playlogs live only in memory. Programme guides are
    /// generated by cycling each channel's titles in fixed-length slots counted from the unix
    /// epoch.
    /// </summary>
    public class PlaylogRecord
    {
        public string Username { get; set; }
        public int MediaId { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        /// <summary>The report's own "time" (unix seconds).</summary>
        public long ReportTime { get; set; }
    }

    public class Server
    {
        /// <summary>Unknown session or wrong credentials.</summary>
        public const int AuthenticationFailure = -32002;
        /// <summary>Any other failure; the app shows the message.</summary>
        public const int Unknown = 0;

        static readonly JsonSerializer Snake = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        });

        readonly object _lock = new object();
        readonly Data _data;
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();   // session id -> username
        readonly Dictionary<string, string> _terminals = new Dictionary<string, string>();  // macaddr -> username
        readonly List<PlaylogRecord> _playlogs = new List<PlaylogRecord>();
        HttpListener _listener;

        public Server(string dataPath = null)
        {
            dataPath = dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            _data = JObject.Parse(File.ReadAllText(dataPath)).ToObject<Data>(Snake);
        }

        /// <summary>Where each served request is printed (one line each); null prints nothing.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        public string Url { get; private set; }

        /// <summary>The playlogs reported so far.</summary>
        public IReadOnlyList<PlaylogRecord> Playlogs
        {
            get { lock (_lock) return _playlogs.ToList(); }
        }

        /// <summary>A profile's current PIN ("" when it has none).</summary>
        public string GetProfilePin(int profileId)
        {
            lock (_lock) return _data.Users.SelectMany(u => u.Profiles).First(p => p.Id == profileId).Password;
        }

        /// <summary>Listens on 127.0.0.1 (port 0 picks a free one) and returns the RPC address.</summary>
        public string Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Url = $"http://127.0.0.1:{port}/mobile";
            var listener = _listener;
            Task.Run(() => AcceptLoop(listener));
            return Url;
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        async Task AcceptLoop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            var response = Handle(body, out var logLine);
            Log?.WriteLine($"{DateTime.Now:HH:mm:ss} {logLine}");

            var bytes = Encoding.UTF8.GetBytes(response.ToString(Formatting.None));
            context.Response.StatusCode = 200;
            context.Response.ContentType = "text/javascript; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            try
            {
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
            }
        }

        JObject Handle(string body, out string logLine)
        {
            JToken id = null;
            string method = null;
            try
            {
                var request = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings
                {
                    DateParseHandling = DateParseHandling.DateTimeOffset
                });
                if (request == null)
                    throw new RpcException(Unknown, "Empty request");
                id = request["id"];
                method = (string)request["method"];
                var parameters = request["params"] as JObject ?? new JObject();

                JToken result;
                string who;
                lock (_lock)
                    result = Call(method, parameters, out who);

                logLine = $"{method} {who}".TrimEnd() + " -> ok";
                return new JObject { { "jsonrpc", "2.0" }, { "id", id }, { "result", result } };
            }
            catch (Exception ex) when (ex is RpcException || ex is JsonException || ex is FormatException || ex is InvalidCastException || ex is ArgumentException)
            {
                var code = (ex as RpcException)?.Code ?? Unknown;
                logLine = $"{method ?? "(unreadable request)"} -> error {code}: {ex.Message}";
                return new JObject
                {
                    { "jsonrpc", "2.0" },
                    { "id", id },
                    { "error", new JObject { { "code", code }, { "message", ex.Message } } }
                };
            }
        }

        JToken Call(string method, JObject p, out string who)
        {
            who = "";
            switch (method)
            {
                case "register_terminal":
                {
                    var username = (string)p["username"];
                    var user = _data.Users.FirstOrDefault(u => u.Username == username && u.Password == (string)p["password"]);
                    if (user == null)
                        throw new RpcException(AuthenticationFailure, "Login or password is not correct");
                    var macaddr = (string)p["macaddr"] ?? throw new RpcException(Unknown, "macaddr is required");
                    _terminals[macaddr] = user.Username;
                    who = user.Username;
                    return new JObject { { "session_id", NewSession(user.Username) } };
                }
                case "login":
                {
                    var macaddr = (string)p["macaddr"];
                    if (macaddr == null || !_terminals.TryGetValue(macaddr, out var username))
                        throw new RpcException(AuthenticationFailure, "Terminal is not registered");
                    who = username;
                    return new JObject { { "session_id", NewSession(username) } };
                }
                case "get_operators":
                    return new JObject
                    {
                        { "operators", JArray.FromObject(_data.Operators, Snake) },
                        { "selected_operator_id", _data.SelectedOperatorId }
                    };
                case "get_playlists":
                {
                    var session = (string)p["session_id"];
                    who = UserOf(p);
                    return new JObject
                    {
                        {
                            "playlists", new JArray(_data.Categories.Select(c => new JObject
                            {
                                { "id", c.Id }, { "name", c.Name }, { "logo", c.Logo }, { "items", new JArray(c.Channels) }
                            }))
                        },
                        {
                            "medialist", new JArray(_data.Channels.Select(c => new JObject
                            {
                                { "id", c.Id },
                                { "name", c.Name },
                                { "logo", c.Logo },
                                { "mrl", $"{c.Mrl}?token={session}" },
                                { "timeshift_url", c.TimeshiftUrl },
                                { "age_limit", c.AgeLimit }
                            }))
                        }
                    };
                }
                case "get_epg":
                {
                    who = UserOf(p);
                    var mediaId = (int?)p["media_id"];
                    var channel = _data.Channels.FirstOrDefault(c => c.Id == mediaId)
                                  ?? throw new RpcException(Unknown, $"Unknown media {mediaId}");
                    var now = DateTimeOffset.Now;
                    var start = ReadTime(p["start"]) ?? now.AddHours(-12);
                    var stop = ReadTime(p["stop"]) ?? now.AddHours(12);
                    var limit = (int?)p["limit"];
                    who += $" media {mediaId}";
                    return new JObject
                    {
                        { "programs", new JArray(BuildEpg(channel, start, stop, limit)) },
                        { "now", FormatTime(now) }
                    };
                }
                case "report_playlog":
                {
                    var username = who = UserOf(p);
                    var playlogs = (p["playlogs"] as JArray ?? new JArray()).Select(t => new PlaylogRecord
                    {
                        Username = username,
                        MediaId = (int)t["media_id"],
                        StartTime = (long)t["start_time"],
                        EndTime = (long)t["end_time"],
                        ReportTime = (long?)p["time"] ?? 0
                    }).ToList();
                    _playlogs.AddRange(playlogs);
                    who += $" {playlogs.Count} playlog(s)";
                    return new JObject { { "accepted", playlogs.Count } };
                }
                case "get_profiles":
                {
                    var username = who = UserOf(p);
                    var user = _data.Users.First(u => u.Username == username);
                    return JArray.FromObject(user.Profiles, Snake);
                }
                case "update_profile":
                {
                    var username = who = UserOf(p);
                    var profileId = (int?)p["profile_id"];
                    var profile = _data.Users.First(u => u.Username == username).Profiles.FirstOrDefault(x => x.Id == profileId)
                                  ?? throw new RpcException(Unknown, $"Unknown profile {profileId}");
                    profile.Password = (string)p["password"] ?? "";
                    who += $" profile {profileId}";
                    return JObject.FromObject(profile, Snake);
                }
                default:
                    throw new RpcException(Unknown, $"Unknown method {method}");
            }
        }

        string NewSession(string username)
        {
            var session = Guid.NewGuid().ToString("N");
            _sessions[session] = username;
            return session;
        }

        string UserOf(JObject p)
        {
            var session = (string)p["session_id"];
            if (session == null || !_sessions.TryGetValue(session, out var username))
                throw new RpcException(AuthenticationFailure, "Session is unknown");
            return username;
        }

        /// <summary>
        /// Programmes of the channel overlapping [start, stop): its titles in turn, each
        /// ProgramMinutes long, slots counted from the unix epoch.
        /// </summary>
        static IEnumerable<JObject> BuildEpg(Channel channel, DateTimeOffset start, DateTimeOffset stop, int? limit)
        {
            var slot = channel.ProgramMinutes * 60L;
            var first = FloorDiv(start.ToUnixTimeSeconds(), slot);
            var list = new List<JObject>();
            for (var k = first; k * slot < stop.ToUnixTimeSeconds() && (limit == null || list.Count < limit); k++)
            {
                var begin = DateTimeOffset.FromUnixTimeSeconds(k * slot).ToLocalTime();
                var end = begin.AddSeconds(slot);
                var title = channel.Programs[(int)(((k % channel.Programs.Count) + channel.Programs.Count) % channel.Programs.Count)];
                list.Add(new JObject
                {
                    { "start", FormatTime(begin) },
                    { "stop", FormatTime(end) },
                    { "title", title },
                    { "description", $"{channel.Name}: {title}" }
                });
            }
            return list;
        }

        static long FloorDiv(long a, long b) => a >= 0 ? a / b : -((-a + b - 1) / b);

        /// <summary>ISO 8601 with the server's offset, which the app reads as local time.</summary>
        static string FormatTime(DateTimeOffset time) => time.ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:sszzz");

        /// <summary>A time given as an ISO 8601 date or as unix seconds.</summary>
        static DateTimeOffset? ReadTime(JToken token)
        {
            switch (token?.Type)
            {
                case JTokenType.Date:
                    return token.Value<DateTimeOffset>();
                case JTokenType.Integer:
                case JTokenType.Float:
                    return DateTimeOffset.FromUnixTimeSeconds((long)token);
                case JTokenType.String:
                    return DateTimeOffset.Parse((string)token, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }

        class RpcException : Exception
        {
            public RpcException(int code, string message) : base(message) => Code = code;
            public int Code { get; }
        }

        class Data
        {
            public List<Operator> Operators { get; set; }
            public int? SelectedOperatorId { get; set; }
            public List<User> Users { get; set; }
            public List<Category> Categories { get; set; }
            public List<Channel> Channels { get; set; }
        }

        class Operator
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        class User
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public List<Profile> Profiles { get; set; }
        }

        class Profile
        {
            public int Id { get; set; }
            public int AgeLimit { get; set; }
            public string Password { get; set; }
        }

        class Category
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Logo { get; set; }
            public List<int> Channels { get; set; }
        }

        class Channel
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Logo { get; set; }
            public string Mrl { get; set; }
            public string TimeshiftUrl { get; set; }
            public int AgeLimit { get; set; }
            public int ProgramMinutes { get; set; }
            public List<string> Programs { get; set; }
        }
    }
}
