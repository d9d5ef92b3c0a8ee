// Stand-in for the game's server: the HttpListener, the routing by the path after /api/, and the reply envelope.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The server on http://127.0.0.1:port/. Every POST to /api/&lt;endpoint&gt; (any host) is answered
    /// {"error_code": n, "data": {...}, "time": t}; requests are handled one at a time, in arrival order.
    /// </summary>
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Game game;
        Thread thread;

        /// <summary>Seconds added to the server clock (server time = UTC epoch seconds + clockOffset).</summary>
        public double clockOffset { get; set; }

        public Server(int port, bool pastTutorial = false)
        {
            game = new Game(Seed.Load(), pastTutorial, Now);
            // Requests are routed by their path whatever host they were addressed to; the listener itself only
            // answers on the loopback address, under the names 127.0.0.1 and localhost.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        double Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + clockOffset; } }

        /// <summary>Test set-up: changes a stored user, as play that a test does not repeat would have; the client sees it in its next reply.</summary>
        public void ChangeUser(int id, Action<JsonObject> change) { lock (game) game.ChangeUser(id, change); }
        /// <summary>Test set-up: changes this server's seed (e.g. the news it sends at login).</summary>
        public void ChangeSeed(Action<JsonObject> change) { lock (game) game.ChangeSeed(change); }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            if (thread != null && thread != Thread.CurrentThread) thread.Join(2000);
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { break; }
                try { Serve(context); }
                catch (Exception e) { Console.Error.WriteLine("game server: " + e); }
            }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            string path = req.Url.AbsolutePath;
            int at = path.IndexOf("/api/", StringComparison.Ordinal);
            Dictionary<string, string> p = Form(req.Url.Query.TrimStart('?'));
            if (req.HasEntityBody)
                using (StreamReader r = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8))
                    foreach (KeyValuePair<string, string> kv in Form(r.ReadToEnd())) p[kv.Key] = kv.Value;
            string body;
            int status = 200;
            lock (game)
            {
                double now = Now;
                try
                {
                    body = at < 0 ? Game.Error(Err.Malformed, "not an /api/ path", now)
                                  : game.Handle(path.Substring(at + 5).Trim('/'), p, now);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("game server: /" + path + ": " + e);
                    status = 500;
                    body = Game.Error(500, e.GetType().Name + ": " + e.Message, now);
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>form-urlencoded fields ('+' is a space).</summary>
        static Dictionary<string, string> Form(string text)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
                d[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
            return d;
        }
    }

    sealed partial class Game
    {
        sealed class Route { public Action<Ctx> Fn; public bool NoUser; }
        readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();

        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        void On(string endpoint, Action<Ctx> fn, bool noUser = false) { routes[endpoint] = new Route { Fn = fn, NoUser = noUser }; }

        public static string Error(int code, string why, double now)
        {
            return new JsonObject
            {
                ["error_code"] = code, ["error_description"] = why, ["data"] = new JsonObject { ["time"] = now }, ["time"] = now
            }.ToJsonString(Json);
        }

        /// <summary>Runs one endpoint. A refusal leaves the acting user as it was and answers with its code.</summary>
        public string Handle(string endpoint, Dictionary<string, string> p, double now)
        {
            if (routes.Count == 0) Register();
            if (!routes.TryGetValue(endpoint, out Route route)) return Error(Err.Malformed, "unknown endpoint " + endpoint, now);
            Ctx c = new Ctx { P = p, Now = now };
            if (p.TryGetValue("user_id", out string uid) && int.TryParse(uid, out int id)) accounts.TryGetValue(id, out c.A);
            if (c.A != null && c.A.Bot) c.A = null;
            // The token is MD5(user id + device id): an account moved to another device no longer answers the old one.
            if (c.A != null && p.GetValueOrDefault("token") != Md5(c.A.Id + c.A.Device)) return Error(Err.Moved, "account moved to another device", now);
            if (c.A == null && !route.NoUser) return Error(Err.NoUser, "no such user", now);
            Account actor = c.A;
            JsonObject before = actor == null ? null : (JsonObject)actor.U.DeepClone();
            try { route.Fn(c); }
            catch (Refuse r)
            {
                if (actor != null) actor.U = before;
                return Error(r.Code, r.Message, now);
            }
            JsonObject root = new JsonObject { ["error_code"] = 0 };
            if (c.Payload != null) root["data"] = c.Payload;
            else
            {
                if (c.Changed.Count > 0 && c.A != null && c.Data["user"] == null)
                {
                    JsonObject uu = new JsonObject();
                    foreach (string k in c.Changed) uu[k] = J.C(c.A.U[k]);
                    c.Data["user_update"] = uu;
                }
                if (c.LevelUps.Count > 0 || c.StaffLevelUps.Count > 0)
                {
                    JsonObject lv = new JsonObject();
                    if (c.LevelUps.Count > 0) lv["user"] = c.LevelUps;
                    if (c.StaffLevelUps.Count > 0) lv["staff"] = c.StaffLevelUps;
                    c.Data["levelup_exp_arr"] = lv;
                }
                c.Data["time"] = now;
                root["data"] = c.Data;
            }
            root["time"] = now;
            return root.ToJsonString(Json);
        }

        public void ChangeUser(int id, Action<JsonObject> change) { change(accounts[id].U); }
        public void ChangeSeed(Action<JsonObject> change) { change(seed.Root); }

        void Register()
        {
            RegisterUser();
            RegisterProduction();
            RegisterMissions();
            RegisterSocial();
            RegisterStaff();
        }
    }
}
