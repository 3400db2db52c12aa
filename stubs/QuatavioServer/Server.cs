// Stand-in for the Quatavio planning server: a small HTTP server on 127.0.0.1 (HttpListener) that answers
// the routes the add-in's clients call (010 repositories, 017 service client, 013 log appender, 035 feature
// service, SSO and universal sign-in pages), computed from the planning model in data.json.
// Usage: QuatavioServer.exe [--port N] [--data path] [--save]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace QuatavioServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0; string data = null; var save = false;
            for (var i = 0; i < args.Length; i++) {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--save") save = true;
            }
            var server = new Server(data, save) { Log = Console.Out };
            server.Start(port);
            Console.WriteLine($"listening on {server.BaseUri}");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Server : IDisposable
    {
        private static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver(), Formatting = Formatting.Indented, NullValueHandling = NullValueHandling.Ignore, DateParseHandling = DateParseHandling.None };
        private class Token { public string Value, Id, RefreshId; public User User; public DateTime Expiry; }
        private class Job { public Model Model; public Module Module; public int Code; public List<string> Messages = new List<string>(); public List<List<(int index, bool writable, JToken value)>> Results = new List<List<(int, bool, JToken)>>(); public List<JObject> Errors = new List<JObject>(); public List<JToken> Pending = new List<JToken>(); public long[] Dimensions; public int CellCount; }
        private class HttpError : Exception { public int Status; public HttpError(int status, string message) : base(message) { Status = status; } }

        private readonly object gate = new object();
        private readonly string dataPath;
        private readonly bool saveChanges;
        private readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        private readonly Dictionary<Guid, Job> jobs = new Dictionary<Guid, Job>();
        private readonly Dictionary<string, (User User, string Challenge, string Redirect)> codes = new Dictionary<string, (User, string, string)>();
        private HttpListener listener;

        public PlanData Data { get; }
        public Uri BaseUri { get; private set; }
        /// <summary>Log events the clients posted, as received.</summary>
        public List<JObject> LogEvents { get; } = new List<JObject>();
        /// <summary>Where requests and log events are printed; none when null.</summary>
        public TextWriter Log { get; set; }
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromMinutes(60);

        /// <summary>Reads the model from dataPath (default: data.json beside this assembly); with saveChanges, writes go back to that file.</summary>
        public Server(string dataPath = null, bool saveChanges = false)
        {
            this.dataPath = dataPath ?? Path.Combine(Path.GetDirectoryName(new Uri(typeof(Server).Assembly.CodeBase).LocalPath), "data.json");
            this.saveChanges = saveChanges;
            Data = JsonConvert.DeserializeObject<PlanData>(File.ReadAllText(this.dataPath), FileSettings);
        }

        /// <summary>Starts listening on http://127.0.0.1:port/ (port 0 picks a free one) and returns the base address.</summary>
        public Uri Start(int port = 0)
        {
            if (port == 0) {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUri.ToString());
            listener.Start();
            new Thread(() => {
                while (listener.IsListening) {
                    try { var context = listener.GetContext(); Task.Run(() => Handle(context)); }
                    catch (Exception) { if (!listener.IsListening) return; }
                }
            }) { IsBackground = true }.Start();
            return BaseUri;
        }

        public void Stop() { if (listener?.IsListening == true) listener.Close(); }
        public void Dispose() => Stop();

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status; object reply;
            try {
                var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                var form = request.ContentType?.StartsWith("application/x-www-form-urlencoded") == true;
                lock (gate) (status, reply) = Route(request, body.Length == 0 ? null : form ? new JObject(body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Select(p => new JProperty(Uri.UnescapeDataString(p[0].Replace('+', ' ')), p.Length < 2 ? "" : Uri.UnescapeDataString(p[1].Replace('+', ' '))))) : JsonConvert.DeserializeObject<JToken>(body, FileSettings));
            } catch (HttpError e) { status = e.Status; reply = new { error = e.Message }; }
            catch (Exception e) { status = 500; reply = new { error = e.Message }; }
            Log?.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {status}");
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            var response = context.Response;
            response.StatusCode = status;
            // A Uri reply redirects the browser; a string reply is an HTML page.
            if (reply is Uri location) response.RedirectLocation = location.ToString();
            if (reply is string page) bytes = Encoding.UTF8.GetBytes(page);
            response.ContentType = reply is string ? "text/html" : "application/json";
            // Each connection closes after its reply: no idle keep-alive socket is left open when the server stops.
            response.KeepAlive = false;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static readonly string[] Heads = { "token", "user", "workspaces", "log", "a", "sso", "auth", "oauth" };

        private (int, object) Route(HttpListenerRequest request, JToken body)
        {
            var all = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            // Any base path (e.g. extensions/0/3/) may come before the routes; an API version below 3 gets the 017 (older) shapes.
            var head = Array.FindIndex(all, s => Heads.Contains(s.ToLowerInvariant()));
            if (head < 0) throw new HttpError(404, "unknown route");
            var legacy = head > 0 && int.TryParse(all[head - 1], out var version) && version < 3;
            var s = all.Skip(head).Select(x => x.ToLowerInvariant()).ToArray();
            string method = request.HttpMethod, route = string.Join("/", s);
            var query = request.QueryString;

            if (route == "token/authenticate" && method == "POST") return (201, TokenBody(Issue(SignedIn(request)), null));
            // SSO and universal login: the identity provider's sign-in page, here taking the user's credentials as Basic
            // authorisation. SSO ends on a page holding the token JSON in a <pre>; universal login redirects to redirect_uri
            // with a code, which /oauth/token exchanges (PKCE S256) for a token.
            if ((s[0] == "sso" || route == "auth/authorize") && method == "GET") {
                var user = SignedIn(request);
                if (s[0] == "sso") return (200, $"<html><body><pre>{JsonConvert.SerializeObject(TokenBody(Issue(user), null))}</pre></body></html>");
                var code = Guid.NewGuid().ToString("N");
                codes[code] = (user, query["code_challenge"], query["redirect_uri"]);
                return (302, new Uri($"{query["redirect_uri"]}?code={code}"));
            }
            if (route == "oauth/token" && method == "POST") {
                string Field(string name) => (string)body?[name];
                if (Field("grant_type") != "authorization_code" || !codes.TryGetValue(Field("code") ?? "", out var grant)) throw new HttpError(403, "invalid grant");
                codes.Remove(Field("code"));
                using (var sha = System.Security.Cryptography.SHA256.Create())
                    if (Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Field("code_verifier") ?? ""))).TrimEnd('=').Replace('+', '-').Replace('/', '_') != grant.Challenge || Field("redirect_uri") != grant.Redirect)
                        throw new HttpError(403, "invalid grant");
                var issued = Issue(grant.User);
                return (200, new { access_token = issued.Value, refresh_token = issued.RefreshId, token_type = "Bearer", expires_in = (int)TokenLifetime.TotalSeconds, dorrilia_token = TokenBody(issued, null) });
            }
            var token = Authorised(request);
            if (route == "token/refresh" && method == "POST") {
                tokens.Remove(token.Value);
                return (200, TokenBody(Issue(token.User), null));
            }
            if (route == "token/validate") return (200, TokenBody(token, new { userGuid = token.User.UserGuid, userId = token.User.UserId, customerGuid = token.User.Customer.ToString() }));
            if (route == "user") return (200, UserBody(token.User));
            if (s[0] == "log" && s.Length == 2) {
                if (method == "GET") return (200, Paged(LogEvents, query));
                var events = body is JArray array ? array.OfType<JObject>().ToList() : new List<JObject> { (JObject)body };
                foreach (var e in events) {
                    LogEvents.Add(e);
                    var level = e.GetValue("level", StringComparison.OrdinalIgnoreCase);
                    Log?.WriteLine($"log event [{((int?)level is int l && l >= 0 && l < 5 ? new[] { "ERROR", "WARN", "DEBUG", "INFO", "TRACE" }[l] : (string)level)}] {e.GetValue("message", StringComparison.OrdinalIgnoreCase)}");
                }
                return (200, new { received = events.Count });
            }
            if (s[0] == "a" && s.Length >= 4 && s[1] == "feature-access-control-service" && s[3] == "features") {
                if (!Guid.TryParse(s[2], out var tenant) || tenant != token.User.Customer) throw new HttpError(404, "unknown tenant");
                object Flag(string name, Feature f) => new { name, type = f.Type, value = f.Value.ToString(Formatting.None) };
                if (s.Length == 4) return (200, new { features = Data.Features.Select(f => Flag(f.Key, f.Value)) });
                return Data.Features.TryGetValue(all[head + 4], out var feature) ? (200, Flag(all[head + 4], feature)) : throw new HttpError(404, "unknown feature");
            }
            if (s[0] != "workspaces") throw new HttpError(404, "unknown route");
            var workspaces = Data.Workspaces.Where(w => w.Customer == token.User.Customer).ToList();
            if (s.Length == 1) return (200, Paged(workspaces.Select(w => new { id = w.Id.ToString("N"), name = w.Name, customer = CustomerBody(w.Customer), dataCenterInfo = w.DataCenterInfo }).ToList(), query));
            var workspace = workspaces.FirstOrDefault(w => s[1] == w.Id.ToString("N")) ?? throw new HttpError(404, "unknown workspace");
            if (s.Length == 3 && s[2] == "models") return (200, Paged(workspace.Models.Select(m => new { id = m.Id, name = m.Name, version = m.Version }).ToList(), query));
            var model = s.Length > 4 && s[2] == "models" && Guid.TryParse(s[3], out var modelId) ? workspace.Models.FirstOrDefault(m => m.Id == modelId) : null;
            if (model == null || s[4] != "modules") throw new HttpError(404, "unknown model");
            if (s.Length == 5) return (200, Paged(model.Modules.Select(m => ModuleBody(model, m, legacy)).ToList(), query));
            var module = model.Modules.FirstOrDefault(m => m.Id.ToString() == s[5]) ?? throw new HttpError(404, "unknown module");
            return ModuleRoute(model, module, s.Skip(6).ToArray(), method, query, body, legacy);
        }

        private (int, object) ModuleRoute(Model model, Module module, string[] s, string method, NameValueCollection query, JToken body, bool legacy)
        {
            var route = string.Join("/", s);
            long Id(int i) => long.TryParse(s[i], out var id) ? id : throw new HttpError(404, "bad id " + s[i]);
            Guid Qid(int i) => Guid.TryParse(s[i], out var id) && jobs.ContainsKey(id) ? id : throw new HttpError(404, "unknown query " + s[i]);
            Dimension Dim(long id) => module.Dimension(model, id) ?? throw new HttpError(404, "unknown dimension");
            if (s.Length == 0) return (200, ModuleBody(model, module, legacy));
            switch (s[0]) {
                case "refresh": return (200, new { code = 0, formats = new object[0] });
                case "dimensions":
                    if (s.Length == 1) return (200, Paged(module.Dimensions.Select(d => DimensionBody(Dim(d))).ToList(), query));
                    if (s.Length == 2) return (200, DimensionBody(Dim(Id(1))));
                    return (200, Paged(MembersBody(Dim(Id(1)), null), query));
                case "lineitems":
                    if (s.Length == 1) return (200, Paged(module.LineItems.Select(l => LineItemBody(model, module, l, legacy)).ToList(), query));
                    var lineItem = module.LineItems.FirstOrDefault(l => l.Id == Id(1)) ?? throw new HttpError(404, "unknown line item");
                    var target = model.Dimensions.FirstOrDefault(d => d.Id == (long?)lineItem.Format["dimensionAid"]) ?? throw new HttpError(404, "line item has no dimension data type");
                    return (200, Paged(MembersBody(target, string.Equals(query["showAll"], "true", StringComparison.OrdinalIgnoreCase) ? (bool?)null : true), query));
                case "views": return ViewRoute(model, module, s, method, query);
                case "query":
                case "queries":
                    if (method == "DELETE") { jobs[Qid(1)].Code = 106; return (200, ResultBody(jobs[Qid(1)], s[0] == "queries")); }
                    if (s.Length == 1) return (200, new { queryId = NewQuery(model, module, body) });
                    var job = jobs[Qid(1)];
                    if (route.EndsWith("/status")) return (200, StatusBody(job));
                    return (200, Paged(job.Results.FirstOrDefault()?.Select(c => new JArray(c.index, c.writable, c.value)).ToList() ?? new List<JArray>(), query));
                case "result": return (200, ResultBody(jobs[Qid(1)], false));
                case "results": return (200, ResultBody(jobs[Qid(1)], true));
                case "mutation" when s.Length > 1 && s[1] == "paged":
                    var mutation = s.Length == 3 ? jobs[Qid(2)] : NewJob(model, module);
                    mutation.Dimensions = body["dimensions"].Select(t => (long)t).ToArray();
                    mutation.Pending.AddRange(body["changes"]);
                    if (string.Equals(query["submit"], "true", StringComparison.OrdinalIgnoreCase)) Submit(mutation);
                    return (200, new { queryId = jobs.First(j => j.Value == mutation).Key });
                case "mutation" when s.Length > 1:
                    var done = jobs[Qid(1)];
                    // One reply carries the status (read with limit=0) and a page of the cell errors.
                    var reply = JObject.FromObject(Paged(done.Errors, query));
                    reply.Merge(JObject.FromObject(new { code = done.Code, resultTotalSize = done.Errors.Count, metric = new { cellCount = done.CellCount, errorCount = done.Errors.Count }, formats = done.Messages }));
                    return (200, reply);
                case "mutation":
                case "mutations":
                    var writes = NewJob(model, module);
                    foreach (var one in body is JArray many ? many.ToList() : new List<JToken> { body }) MutateGrid(writes, one);
                    return (200, new { queryId = jobs.First(j => j.Value == writes).Key });
            }
            throw new HttpError(404, "unknown module route");
        }

        private (int, object) ViewRoute(Model model, Module module, string[] s, string method, NameValueCollection query)
        {
            var view = s.Length > 1 ? module.Views.FirstOrDefault(v => v.Id.ToString() == s[1]) : null;
            if (view == null) throw new HttpError(404, "unknown view");
            var selection = (query["pageSelection"] ?? "").Split(',').Where(x => x.Length > 0).Select(long.Parse).ToList();
            var pages = view.Pages.Select(p => new Page { Dimension = p.Dimension, SelectedItem = selection.FirstOrDefault(id => module.Dimension(model, p.Dimension).Find(id) != null) is var chosen && chosen != 0 ? chosen : p.SelectedItem }).ToList();
            List<long> All(long dimension) => module.Dimension(model, dimension).Members.Select(m => m.Id).ToList();
            object Axis(List<long> dimensions) => new { dimensions, items = Module.Product(dimensions.Select(All).ToList()), version = view.Version, filtered = false };
            if (s.Length == 2 && method == "POST") {
                var axes = new JArray(JObject.FromObject(new { dimensions = pages.Select(p => p.Dimension), members = pages.Select(p => new[] { p.SelectedItem }) }));
                foreach (var dims in new[] { view.Rows, view.Columns }) axes.Add(JObject.FromObject(new { dimensions = dims, members = dims.Select(All) }));
                return (200, new { queryId = NewQuery(model, module, new JObject { ["axes"] = axes }) });
            }
            if (s.Length == 2 || s[2] == "summary")
                return (200, new { id = view.Id, name = view.Name, version = view.Version, axes = new { pages = new { version = view.Version, pageAxes = pages.Select(p => new { dimension = p.Dimension, items = All(p.Dimension), selectedItem = p.SelectedItem }) }, rows = Axis(view.Rows), columns = Axis(view.Columns) } });
            if (s[2] == "lineitems") return (200, Paged(module.LineItems.Select(l => LineItemBody(model, module, l, false)).ToList(), query));
            if (s[2] == "dimensions" && s.Length == 5) return (200, Paged(MembersBody(module.Dimension(model, long.Parse(s[3])) ?? throw new HttpError(404, "unknown dimension"), null), query));
            var job = Guid.TryParse(s[2], out var qid) && jobs.TryGetValue(qid, out var found) ? found : throw new HttpError(404, "unknown query");
            if (s.Length == 4 && s[3] == "status") return (200, StatusBody(job));
            return (200, Paged(job.Results.FirstOrDefault()?.Select(c => new JArray(c.index, c.writable, c.value)).ToList() ?? new List<JArray>(), query));
        }

        private Job NewJob(Model model, Module module)
        {
            var job = new Job { Model = model, Module = module, Code = 107 };
            jobs[Guid.NewGuid()] = job;
            return job;
        }

        /// <summary>Runs one query (an object) or several (an array) at once; the results wait under the returned id.</summary>
        private Guid NewQuery(Model model, Module module, JToken body)
        {
            var job = NewJob(model, module);
            try {
                foreach (var one in body is JArray many ? many.ToList() : new List<JToken> { body }) {
                    var cells = module.Positions(model, (JArray)one["axes"], one["slicer"] as JObject)
                        .Select(p => { var li = module.LineItems.First(l => l.Id == p.at[module.Id]); var (value, writable) = module.Cell(model, li, p.at); return (p.index, writable, value); }).ToList();
                    job.Results.Add(cells);
                    job.CellCount += cells.Count;
                }
                job.Code = 0;
            } catch (QueryException e) { job.Code = e.Code; job.Messages.Add(e.Message); job.Results.Clear(); }
            return jobs.First(j => j.Value == job).Key;
        }

        /// <summary>Applies the collected changes [[member ids of Dimensions], [old, new]]; refused cells become errors, the rest are written.</summary>
        private void Submit(Job job)
        {
            foreach (var change in job.Pending) {
                var tuple = change[0].Select(t => (long)t).ToArray();
                var value = change[1].Count() > 1 ? change[1][1] : null;
                Write(job, job.Dimensions.Zip(tuple, (d, m) => (d, m)).ToDictionary(x => x.d, x => x.m), value, tuple);
            }
            job.CellCount = job.Pending.Count;
            job.Pending.Clear();
            job.Code = job.Errors.Count == 0 ? 205 : 202; // MutationResultAvailable, MutationInvalid (009 QueryCode)
            Save();
        }

        /// <summary>A 017 mutation: the query's cells, in result order, take the values of "after" that differ from "before".</summary>
        private void MutateGrid(Job job, JToken mutation)
        {
            var before = mutation["before"] as JArray ?? new JArray();
            var after = mutation["after"] as JArray ?? new JArray();
            try {
                foreach (var (index, at) in job.Module.Positions(job.Model, (JArray)mutation["axes"], mutation["slicer"] as JObject))
                    if (index < after.Count && (index >= before.Count || !JToken.DeepEquals(before[index], after[index]))) {
                        job.CellCount++;
                        Write(job, at, after[index], at.Values.ToArray());
                    }
                job.Code = job.Errors.Count == 0 ? 0 : 202;
            } catch (QueryException e) { job.Code = e.Code; job.Messages.Add(e.Message); }
            Save();
        }

        private void Write(Job job, Dictionary<long, long> at, JToken value, long[] tuple)
        {
            try { job.Module.Write(job.Model, at, value); }
            catch (CellException e) {
                var li = at.TryGetValue(job.Module.Id, out var id) ? job.Module.LineItems.FirstOrDefault(l => l.Id == id) : null;
                job.Errors.Add(JObject.FromObject(new { code = e.Code, type = e.Message, tuple, value, dataType = li == null ? null : Module.DataType(li) }));
                job.Messages.Add($"{e.Message} at {string.Join(",", tuple)}");
            }
        }

        private void Save()
        {
            if (saveChanges) File.WriteAllText(dataPath, JsonConvert.SerializeObject(Data, FileSettings));
        }

        /// <summary>The user whose name and password come as Basic authorisation.</summary>
        private User SignedIn(HttpListenerRequest request)
        {
            var basic = request.Headers["Authorization"] ?? "";
            var pair = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            return Data.Users.FirstOrDefault(u => pair.Length == 2 && string.Equals(u.UserId, pair[0], StringComparison.OrdinalIgnoreCase) && u.Password == pair[1])
                ?? throw new HttpError(401, "wrong user name or password");
        }

        private Token Authorised(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            const string scheme = "DorriliaAuthToken ";
            if (header.StartsWith(scheme) && tokens.TryGetValue(header.Substring(scheme.Length).Trim(), out var token) && token.Expiry > DateTime.UtcNow) return token;
            throw new HttpError(401, "missing, unknown or expired token");
        }

        private Token Issue(User user)
        {
            var token = new Token { Value = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"), Id = Guid.NewGuid().ToString(), RefreshId = Guid.NewGuid().ToString(), User = user, Expiry = DateTime.UtcNow + TokenLifetime };
            tokens[token.Value] = token;
            return token;
        }

        private object TokenBody(Token token, object userInfo) => new {
            meta = new { validationUrl = new Uri(BaseUri, "token/validate").ToString() }, status = "SUCCESS", statusMessage = "Token is valid",
            tokenInfo = new { tokenId = token.Id, tokenValue = token.Value, expiresAt = (long)(token.Expiry - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds, refreshTokenId = token.RefreshId },
            userInfo
        };

        private static object UserBody(User user) => new { userGuid = user.UserGuid, firstName = user.FirstName, lastName = user.LastName, userId = user.UserId };
        private object CustomerBody(Guid id) => new { id = id.ToString(), name = Data.Customers.FirstOrDefault(c => c.Id == id)?.Name };
        private static object DimensionBody(Dimension d) => new { id = d.Id, name = d.Name, version = d.Version, type = d.Type, size = d.Members.Count };
        private static object DimensionInfo(Dimension d) => new { id = d.Id, version = d.Version, name = d.Name, memberCount = d.Members.Count };

        /// <summary>Members in file order; leafOnly true leaves out aggregates.</summary>
        private static List<object> MembersBody(Dimension d, bool? leafOnly) => d.Members.Where(m => leafOnly != true || d.IsLeaf(m)).Select((m, i) => (object)new {
            id = m.Id, name = m.Name, label = m.Label ?? m.Name, value = m.Name, parent = m.Parent, ordinal = d.Members.IndexOf(m), depth = d.Depth(m), levelIndex = d.Depth(m), aggregate = !d.IsLeaf(m), leaf = d.IsLeaf(m)
        }).ToList();

        private object ModuleBody(Model model, Module m, bool legacy) => new {
            id = m.Id, name = m.Name, version = m.Version, cellCount = m.CellCount(model), timeScale = m.TimeScale, timeRange = m.TimeRange, lineItemCount = m.LineItems.Count,
            dimensions = m.Dimensions.Select(d => DimensionInfo(m.Dimension(model, d))), views = m.Views.Select(v => new { id = v.Id, name = v.Name }),
            lineItems = legacy ? m.LineItems.Select(l => LineItemBody(model, m, l, true)) : null
        };

        /// <summary>The 010 shape lists dimensions as objects, the older 017 shape as ids.</summary>
        private static object LineItemBody(Model model, Module m, LineItem l, bool legacy) => new {
            id = l.Id, name = l.Name, parent = l.Parent, parentID = l.Parent, label = l.Name, cellCount = m.CellCount(model) / Math.Max(1, m.LineItems.Count),
            dimensions = legacy ? (object)m.Dimensions : m.Dimensions.Select(d => DimensionInfo(m.Dimension(model, d))), format = l.Format, style = l.Style ?? "NORMAL", writable = l.Writable && l.Formula == null
        };

        private static object StatusBody(Job job) => new { code = job.Code, resultTotalSize = job.Results.Sum(r => r.Count), metric = new { cellCount = job.CellCount }, formats = job.Messages };

        /// <summary>The 017 result: indexes and values of the cells that hold a value, and the indexes of the writable cells.</summary>
        private static object ResultBody(Job job, bool several)
        {
            var status = new { code = job.Code, stales = new object[0], formats = job.Messages, metric = new { cellCount = job.CellCount } };
            var results = job.Results.Select(r => r.Where(c => c.value != null && c.value.Type != JTokenType.Null).ToList()).ToList();
            if (several) return new { status, index = results.Select(r => r.Select(c => c.index)), values = results.Select(r => r.Select(c => c.value)) };
            var first = job.Results.FirstOrDefault() ?? new List<(int, bool, JToken)>();
            return new { status, index = results.FirstOrDefault()?.Select(c => c.index), values = results.FirstOrDefault()?.Select(c => c.value), writables = first.Where(c => c.writable).Select(c => c.index.ToString()) };
        }

        private static int Offset(NameValueCollection query) => int.TryParse(query["offset"], out var offset) ? offset : 0;
        private static List<T> Page<T>(List<T> all, NameValueCollection query) => all.Skip(Offset(query)).Take(int.TryParse(query["limit"], out var limit) ? limit : int.MaxValue).ToList();

        private static object Paged<T>(List<T> all, NameValueCollection query)
        {
            var items = Page(all, query);
            return new { offset = Offset(query), limit = items.Count, more = Offset(query) + items.Count < all.Count, total = all.Count, items };
        }
    }
}
