// Stand-in for the game's server: the seed, the users kept in memory, JSON helpers and the rules every handler shares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>Small helpers over System.Text.Json.Nodes. Numbers may arrive as numbers or as quoted strings.</summary>
    static class J
    {
        public static long L(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out long l)) return l;
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out double d)) return (long)Math.Floor(d);
                if (v.TryGetValue(out bool b)) return b ? 1 : 0;
                if (v.TryGetValue(out string s) && double.TryParse(s, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double ds)) return (long)Math.Floor(ds);
            }
            return 0;
        }
        public static int I(JsonNode n) { return (int)L(n); }
        public static double D(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out double d)) return d;
                if (v.TryGetValue(out long l)) return l;
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out string s) && double.TryParse(s, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double ds)) return ds;
            }
            return 0;
        }
        public static string S(JsonNode n)
        {
            if (n is JsonValue v) return v.TryGetValue(out string s) ? s : v.ToJsonString();
            return n == null ? null : n.ToJsonString();
        }
        public static JsonArray A(JsonNode n) { return n as JsonArray ?? new JsonArray(); }
        public static IEnumerable<JsonObject> Objs(JsonNode n) { return A(n).OfType<JsonObject>(); }
        public static JsonObject Find(JsonNode arr, string key, long val) { return Objs(arr).FirstOrDefault(o => L(o[key]) == val); }
        public static JsonNode C(JsonNode n) { return n == null ? null : n.DeepClone(); }
        public static JsonArray Arr(IEnumerable<JsonNode> items) { JsonArray a = new JsonArray(); foreach (JsonNode n in items) a.Add(n); return a; }
        public static void Add(JsonObject o, string key, long n) { o[key] = L(o[key]) + n; }
        /// <summary>Times the client reads with AsInt must be whole numbers.</summary>
        public static long T(double t) { return (long)Math.Ceiling(t); }
    }

    /// <summary>A refusal: a negative code for the game's soft failures, a positive one for a malformed request.</summary>
    sealed class Refuse : Exception
    {
        public readonly int Code;
        public Refuse(int code, string why) : base(why) { Code = code; }
    }

    static class Err
    {
        public const int Malformed = 1, NoUser = 2, Moved = 9;
        public const int Currency = -1, Items = -2, Claimed = -3, Sold = -4, Full = -5, NotFound = -6, NotReady = -7, Limit = -8, Receipt = -9, Code = -10, Blank = -11;
    }

    /// <summary>seed.json: the master data the client reads, the server's own rules, the new user and the seeded players.</summary>
    sealed class Seed
    {
        public JsonObject Root, Master, Rules;
        readonly Dictionary<string, Dictionary<long, JsonObject>> index = new Dictionary<string, Dictionary<long, JsonObject>>();

        public static Seed Load()
        {
            string dir = Path.GetDirectoryName(typeof(Seed).Assembly.Location) ?? AppContext.BaseDirectory;
            string file = Path.Combine(dir, "seed.json");
            string text;
            if (File.Exists(file)) text = File.ReadAllText(file);
            else
                using (Stream s = typeof(Seed).Assembly.GetManifestResourceStream("GameServer.seed.json"))
                using (StreamReader r = new StreamReader(s)) text = r.ReadToEnd();
            return new Seed((JsonObject)JsonNode.Parse(text));
        }

        Seed(JsonObject root)
        {
            Root = root; Master = (JsonObject)root["master"]; Rules = (JsonObject)root["rules"];
            foreach (KeyValuePair<string, JsonNode> kv in Master)
                if (kv.Value is JsonArray a && a.Count > 0 && a[0] is JsonObject first && first["id"] != null)
                    index[kv.Key] = J.Objs(a).ToDictionary(o => J.L(o["id"]));
        }

        JsonObject Get(string table, long id)
        {
            return index.TryGetValue(table, out var t) && t.TryGetValue(id, out var o) ? o : null;
        }
        public JsonObject Item(long id) { return Get("item_arr", id); }
        public JsonObject Recipe(long id) { return Get("recipe_arr", id); }
        public JsonObject Facility(long id) { return Get("facility_arr", id); }
        public JsonObject Decoration(long id) { return Get("decoration_arr", id); }
        public JsonObject Supplier(long id) { return Get("supplier_arr", id); }
        public JsonObject Staff(long id) { return Get("staff_arr", id); }
        public JsonObject Skill(long id) { return Get("staff_skill_arr", id); }
        public JsonObject Cloth(long id) { return Get("cloth_arr", id); }
        public JsonObject LuckyDraw(long id) { return Get("lucky_draw_arr", id); }
        public JsonObject Payment(string pi) { return J.Objs(Master["payment_arr"]).FirstOrDefault(p => J.S(p["pi"]) == pi); }
        public IEnumerable<JsonObject> All(string table) { return J.Objs(Master[table]); }
        public JsonNode Rule(string name) { return Rules[name]; }
        public long Timer(string name) { return J.L(Rules["timers"][name]); }
    }

    /// <summary>One player: the user object in the client's field names, plus what only the server keeps.</summary>
    sealed class Account
    {
        public JsonObject U;
        public bool Bot;
        public string PushToken, FbAccessToken, Device;
        public long NextId = 10, Day;
        public bool RatingClaimed;
        public readonly Dictionary<string, long> Counters = new Dictionary<string, long>();
        public readonly List<string> CompletedAids = new List<string>();
        public readonly List<string> Invites = new List<string>();
        public int Id { get { return J.I(U["id"]); } }
        public long NewId() { return NextId++; }
    }

    /// <summary>One request being handled: its parameters, the acting account and what the reply collects.</summary>
    sealed class Ctx
    {
        public Dictionary<string, string> P;
        public double Now;
        public Account A;
        public JsonObject U { get { return A.U; } }
        public JsonObject Data = new JsonObject();
        public JsonNode Payload;                       // a data that is not an object (an array, or -1)
        public readonly List<string> Changed = new List<string>();
        public readonly JsonArray LevelUps = new JsonArray();
        public readonly JsonArray StaffLevelUps = new JsonArray();
        public long T { get { return J.T(Now); } }
        /// <summary>Whether a time has come; a second of grace covers the client's own estimate of the server clock.</summary>
        public bool Due(double t) { return t <= Now + 1; }

        public void Touch(params string[] keys) { foreach (string k in keys) if (!Changed.Contains(k)) Changed.Add(k); }
        public bool Has(string name) { return P.TryGetValue(name, out string v) && v != null; }
        public string Str(string name)
        {
            if (!P.TryGetValue(name, out string v) || v == null) throw new Refuse(Err.Malformed, "missing parameter " + name);
            return v;
        }
        public long Int(string name)
        {
            string v = Str(name);
            if (!double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d))
                throw new Refuse(Err.Malformed, "parameter " + name + " is not a number");
            return (long)d;
        }
        public long Int(string name, long dflt) { return Has(name) && P[name] != "" ? Int(name) : dflt; }
    }

    /// <summary>The world and the rules every handler shares (costs, items, rewards, levels, timers, rankings).</summary>
    sealed partial class Game
    {
        readonly Seed seed;
        readonly bool pastTutorial;
        readonly Dictionary<int, Account> accounts = new Dictionary<int, Account>();
        readonly HashSet<string> usedTransactions = new HashSet<string>();
        readonly Random rng = new Random(20240601);
        JsonArray defaultFriendMarket;
        int nextUserId;
        long nextFriendMissionId = 1;

        static readonly string[] CurrencyKeys = { null, "c", "rc", "fp", "c1", "c2", "c3", "e" };
        static readonly string[] DropSkills = { "drop-item", "drop-item-long", "random-coin", "random-exp" };

        public Game(Seed seed, bool pastTutorial, double now)
        {
            this.seed = seed; this.pastTutorial = pastTutorial;
            nextUserId = J.I(seed.Rules["next_user_id"]);
            defaultFriendMarket = (JsonArray)J.C(seed.Root["default_friend"]["msa"]);
            foreach (JsonObject p in J.Objs(seed.Root["players"]))
            {
                Account a = new Account { U = (JsonObject)J.C(p), Bot = J.L(p["bot"]) != 0 };
                a.U.Remove("bot");
                a.NextId = 100;
                foreach (string k in new[] { "fa", "fm", "ga", "iia", "uca" }) if (a.U[k] == null) a.U[k] = new JsonArray();
                Ctx c = new Ctx { A = a, Now = now, P = new Dictionary<string, string>() };
                foreach (JsonObject s in J.Objs(a.U["sia"])) EnsureDrops(c, s);
                accounts[a.Id] = a;
            }
        }

        // ---- currencies -------------------------------------------------------------------------------------------

        /// <summary>The user key of a price type ("coin", "real_coin", ...).</summary>
        static string CurrencyKey(string pt)
        {
            switch ((pt ?? "").ToLowerInvariant())
            {
                case "coin": return "c";
                case "real_coin": return "rc";
                case "friend_point": return "fp";
                case "coupon_1": return "c1";
                case "coupon_2": return "c2";
                case "coupon_3": return "c3";
                case "exp": return "e";
                default: throw new Refuse(Err.Malformed, "unknown price type " + pt);
            }
        }

        void Pay(Ctx c, string key, long amount)
        {
            if (amount <= 0) return;
            if (J.L(c.U[key]) < amount) throw new Refuse(Err.Currency, "not enough " + key);
            J.Add(c.U, key, -amount);
            c.Touch(key);
        }
        void PayType(Ctx c, string pt, long amount) { Pay(c, CurrencyKey(pt), amount); }

        /// <summary>Adds currency id 1..7 (7 = exp, which may level the user up). Negative amounts stop at 0.</summary>
        void AddCurrency(Ctx c, long id, long amount)
        {
            if (id == 7) { AddExp(c, amount); return; }
            if (id < 1 || id > 6) throw new Refuse(Err.Malformed, "unknown currency " + id);
            string key = CurrencyKeys[id];
            c.U[key] = Math.Max(0, J.L(c.U[key]) + amount);
            c.Touch(key);
            if (key == "c" && amount > 0) { J.Add(c.U, "rs", amount); c.Touch("rs"); }
        }

        // ---- items and storage -----------------------------------------------------------------------------------

        long Have(Account a, long itemId) { JsonObject i = J.Find(a.U["iia"], "id", itemId); return i == null ? 0 : J.L(i["a"]); }

        void AddItem(Ctx c, long itemId, long n)
        {
            if (seed.Item(itemId) == null) throw new Refuse(Err.NotFound, "no item " + itemId);
            JsonArray iia = (JsonArray)c.U["iia"];
            JsonObject i = J.Find(iia, "id", itemId);
            if (i == null) { i = new JsonObject { ["id"] = itemId, ["a"] = 0 }; iia.Add(i); }
            i["a"] = Math.Max(0, J.L(i["a"]) + n);
            c.Touch("iia");
        }

        void TakeItems(Ctx c, long itemId, long n)
        {
            if (Have(c.A, itemId) < n) throw new Refuse(Err.Items, "not enough of item " + itemId);
            AddItem(c, itemId, -n);
        }

        static bool IsFridge(JsonObject item) { return J.S(item["st"]) == "fridge"; }
        long Used(Account a, bool fridge)
        {
            return J.Objs(a.U["iia"]).Where(i => seed.Item(J.L(i["id"])) is JsonObject d && IsFridge(d) == fridge).Sum(i => J.L(i["a"]));
        }
        long Size(Account a, bool fridge) { return J.L(a.U[fridge ? "f_i" : "i_i"]["size"]); }
        bool Fits(Account a, long itemId, long n)
        {
            bool fridge = IsFridge(seed.Item(itemId));
            return Used(a, fridge) + n <= Size(a, fridge);
        }
        void NeedRoom(Ctx c, long itemId, long n) { if (!Fits(c.A, itemId, n)) throw new Refuse(Err.Full, "storage full"); }

        /// <summary>The real-coin price of serving without the items: per missing unit max(1, round(price / 50)),
        /// the rounding of the client's FacilityPage (Mathf.RoundToInt rounds halves to even).</summary>
        long MissingCost(Account a, IEnumerable<KeyValuePair<long, long>> need, bool all)
        {
            long cost = 0;
            foreach (KeyValuePair<long, long> kv in need)
            {
                long missing = all ? kv.Value : Math.Max(0, kv.Value - Have(a, kv.Key));
                long unit = Math.Max(1, (long)Math.Round(J.L(seed.Item(kv.Key)["p"]) / 50.0, MidpointRounding.ToEven));
                cost += unit * missing;
            }
            return cost;
        }

        /// <summary>Takes the items, or with useRealCoin the real-coin price of what is missing (the held part is used).</summary>
        void Serve(Ctx c, Dictionary<long, long> need, bool useRealCoin)
        {
            if (useRealCoin)
            {
                Pay(c, "rc", MissingCost(c.A, need, false));
                foreach (KeyValuePair<long, long> kv in need) AddItem(c, kv.Key, -Math.Min(kv.Value, Have(c.A, kv.Key)));
            }
            else foreach (KeyValuePair<long, long> kv in need) TakeItems(c, kv.Key, kv.Value);
        }

        // ---- rewards ---------------------------------------------------------------------------------------------

        static int RewardType(JsonNode t)
        {
            if (t is JsonValue v && v.TryGetValue(out string s))
                switch (s) { case "currency": return 1; case "item": return 2; case "staff": return 3; case "cloth": return 4; default: return 2; }
            return J.I(t);
        }

        /// <summary>Grants one reward (type 1 currency, 2 item, 3 staff, 4 cloth). Returns the coin paid for an owned cloth.</summary>
        long Grant(Ctx c, int type, long id, long amount)
        {
            switch (type)
            {
                case 1: AddCurrency(c, id, amount); return 0;
                case 2: AddItem(c, id, amount); return 0;
                case 3: for (long k = 0; k < Math.Max(1, amount); k++) NewStaff(c, id); return 0;
                case 4:
                    JsonObject cloth = seed.Cloth(id) ?? throw new Refuse(Err.NotFound, "no cloth " + id);
                    JsonArray uca = (JsonArray)c.U["uca"];
                    if (uca.Any(n => J.L(n) == id))
                    {
                        long coin = J.L(cloth["s"]);
                        AddCurrency(c, 1, coin);
                        return coin;
                    }
                    uca.Add(id); c.Touch("uca");
                    return 0;
                default: throw new Refuse(Err.Malformed, "unknown reward type " + type);
            }
        }
        /// <summary>Rewards in the {t, i, a} form of RewardData (t may also be a type string).</summary>
        void GrantAll(Ctx c, JsonNode rewards)
        {
            foreach (JsonObject r in J.Objs(rewards)) Grant(c, RewardType(r["t"]), J.L(r["i"] ?? r["ii"]), J.L(r["a"]));
        }

        JsonObject NewGift(Account a, string t, long gi, long amount, long reason, long sender)
        {
            JsonObject g = new JsonObject { ["id"] = a.NewId(), ["gi"] = gi, ["t"] = t, ["a"] = amount, ["r"] = reason };
            if (sender != 0) g["sui"] = sender;
            ((JsonArray)a.U["ga"]).Add(g);
            return g;
        }
        void GiftFromRule(Ctx c, JsonNode rule)
        {
            NewGift(c.A, J.S(rule["t"]), J.L(rule["gi"]), J.L(rule["a"]), J.L(rule["r"]), 0);
            c.Touch("ga");
        }

        // ---- levels and progress ---------------------------------------------------------------------------------

        JsonObject Level(long lv) { return J.Find(seed.Rules["levels"], "lv", lv); }

        void AddExp(Ctx c, long n)
        {
            JsonObject u = c.U;
            u["e"] = Math.Max(0, J.L(u["e"]) + n);
            c.Touch("e");
            if (n > 0) StaffExp(c, n);
            while (J.L(u["e"]) >= J.L(u["etnl"]) && Level(J.L(u["l"]) + 1) is JsonObject next)
            {
                long req = J.L(u["etnl"]);
                u["e"] = J.L(u["e"]) - req;
                long lv = J.L(next["lv"]);
                u["l"] = lv; u["etnl"] = J.L(next["exp_req"]);
                JsonObject reward = (JsonObject)J.C(next["reward"]) ?? new JsonObject();
                foreach (KeyValuePair<string, JsonNode> kv in reward)
                {
                    string key = CurrencyKey(kv.Key);
                    if (key == "e") continue;
                    J.Add(u, key, J.L(kv.Value)); c.Touch(key);
                }
                c.LevelUps.Add(new JsonObject { ["id"] = lv, ["exp_from"] = 0, ["exp_to"] = req, ["exp_req"] = req, ["lv"] = lv, ["reward"] = reward });
                c.Touch("l", "etnl");
                UnlockRecipes(c);
                CarMissionDue(c);
                Progress(c, "level", 0);
            }
        }

        void UnlockRecipes(Ctx c)
        {
            JsonArray ura = (JsonArray)c.U["ura"];
            foreach (JsonObject r in seed.All("recipe_arr"))
                if (J.L(r["ul"]) <= J.L(c.U["l"]) && !ura.Any(n => J.L(n) == J.L(r["id"]))) { ura.Add(J.L(r["id"])); c.Touch("ura"); }
        }

        /// <summary>Active staff share the exp; a skill unlocks once its s{n}ue is reached (reported in levelup_exp_arr.staff).</summary>
        void StaffExp(Ctx c, long n)
        {
            foreach (JsonObject slot in J.Objs(c.U["saa"]))
            {
                JsonObject s = J.Find(c.U["sia"], "id", J.L(slot["staff_instance_id"]));
                if (s == null) continue;
                J.Add(s, "e", n);
                JsonObject data = seed.Staff(J.L(s["si"]));
                bool up = false;
                for (int k = 1; k <= 3; k++)
                    if (J.L(s["us" + k]) == 0 && J.L(s["e"]) >= J.L(data["s" + k + "ue"])) { s["us" + k] = 1; up = true; }
                if (up) { EnsureDrops(c, s); c.StaffLevelUps.Add(J.L(s["id"])); }
                c.Touch("sia");
            }
        }

        /// <summary>Every unlocked drop skill of a staff instance has its next drop time in d.</summary>
        void EnsureDrops(Ctx c, JsonObject s)
        {
            JsonObject d = s["d"] as JsonObject;
            if (d == null) { d = new JsonObject(); s["d"] = d; }
            JsonObject data = seed.Staff(J.L(s["si"]));
            for (int k = 1; k <= 3; k++)
            {
                JsonObject skill = seed.Skill(J.L(data["s" + k + "i"]));
                if (J.L(s["us" + k]) != 0 && DropSkills.Contains(J.S(skill["t"])) && d[k.ToString()] == null)
                    d[k.ToString()] = new JsonObject { ["ft"] = c.T + J.L(skill["v3"]) };
            }
        }

        JsonObject NewStaff(Ctx c, long staffId)
        {
            JsonObject data = seed.Staff(staffId) ?? throw new Refuse(Err.NotFound, "no staff " + staffId);
            JsonObject s = new JsonObject { ["id"] = c.A.NewId(), ["si"] = staffId, ["ci"] = J.L(data["dci"]), ["e"] = 0, ["us1"] = 1, ["us2"] = 0, ["us3"] = 0 };
            EnsureDrops(c, s);
            ((JsonArray)c.U["sia"]).Add(s);
            JsonArray uca = (JsonArray)c.U["uca"];
            if (!uca.Any(n => J.L(n) == J.L(data["dci"]))) { uca.Add(J.L(data["dci"])); c.Touch("uca"); }
            c.Touch("sia");
            return s;
        }

        /// <summary>Counts an action for the daily missions and achievements of that kind ("level" follows the level).</summary>
        void Progress(Ctx c, string kind, long n = 1)
        {
            Account a = c.A;
            a.Counters[kind] = kind == "level" ? J.L(a.U["l"]) : (a.Counters.TryGetValue(kind, out long v) ? v : 0) + n;
            foreach (JsonObject m in J.Objs(a.U["da"]))
            {
                JsonObject rule = J.Find(seed.Rules["daily_missions"], "id", J.L(m["id"]));
                if (rule == null || J.S(rule["kind"]) != kind || J.L(m["c"]) != 0 || J.L(m["p"]) >= J.L(m["a"])) continue;
                m["p"] = Math.Min(J.L(m["a"]), J.L(m["p"]) + n);
                c.Touch("da");
            }
            foreach (JsonObject m in J.Objs(a.U["aa"]))
            {
                JsonObject rule = J.Find(seed.Rules["achievements"], "id", J.L(m["id"]));
                if (rule == null || J.S(rule["kind"]) != kind || J.L(m["ic"]) != 0) continue;
                long p = Math.Min(J.L(m["a"]), a.Counters[kind]);
                if (p != J.L(m["p"])) { m["p"] = p; c.Touch("aa"); }
            }
        }

        JsonObject AchievementRow(Account a, JsonObject rule)
        {
            a.Counters.TryGetValue(J.S(rule["kind"]), out long count);
            if (J.S(rule["kind"]) == "level") count = J.L(a.U["l"]);
            return new JsonObject
            {
                ["id"] = J.L(rule["id"]), ["p"] = Math.Min(count, J.L(rule["a"])), ["a"] = J.L(rule["a"]), ["n"] = J.S(rule["n"]), ["d"] = J.S(rule["d"]),
                ["l"] = J.L(rule["l"]), ["t"] = J.L(rule["t"]), ["ic"] = 0, ["ra"] = J.C(rule["ra"]), ["aid"] = J.S(rule["aid"])
            };
        }

        /// <summary>A new day: spins, friend-mission count and daily missions reset; the daily login moves on and its reward comes as a gift.</summary>
        void Rollover(Ctx c)
        {
            long day = (long)Math.Floor(c.Now / 86400);
            if (c.A.Day == day) return;
            bool first = c.A.Day == 0;
            c.A.Day = day;
            JsonObject u = c.U;
            u["ndld"] = 0; u["tfmc"] = 0;
            u["da"] = J.Arr(J.Objs(seed.Rules["daily_missions"]).Select(r => (JsonNode)new JsonObject
            {
                ["id"] = J.L(r["id"]), ["p"] = 0, ["a"] = J.L(r["a"]), ["n"] = J.S(r["n"]), ["d"] = J.S(r["d"]), ["c"] = 0, ["rd"] = J.C(r["rd"])
            }));
            c.Touch("ndld", "tfmc", "da");
            JsonObject rule = (JsonObject)seed.Rules["daily_login"];
            JsonObject days = (JsonObject)rule["days"];
            long progress = first ? 1 : J.L(u["dle"]?[0]?["progress"]) % days.Count + 1;
            JsonObject reward = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> kv in days)
                reward[kv.Key] = J.Arr(J.Objs(kv.Value).Select(r => (JsonNode)new JsonObject
                {
                    ["id"] = long.Parse(kv.Key), ["day"] = long.Parse(kv.Key), ["type"] = J.S(r["type"]), ["item_id"] = J.L(r["item_id"]), ["amount"] = J.L(r["amount"])
                }));
            u["dle"] = new JsonArray(new JsonObject { ["id"] = J.L(rule["id"]), ["progress"] = progress, ["name"] = J.S(rule["name"]), ["reward"] = reward });
            foreach (JsonObject r in J.Objs(days[progress.ToString()]))
                NewGift(c.A, J.S(r["type"]), J.L(r["item_id"]), J.L(r["amount"]), 17, 0);
            c.Touch("dle", "ga");
            Progress(c, "login");
        }

        // ---- generated content -----------------------------------------------------------------------------------

        T Pick<T>(IList<T> list) { return list[rng.Next(list.Count)]; }

        JsonObject NewMission(Ctx c, double startAt)
        {
            JsonObject t = Pick(J.Objs(seed.Rules["mission_pool"]).Where(m => J.L(m["ul"]) <= J.L(c.U["l"])).ToList());
            JsonObject m = new JsonObject { ["id"] = c.A.NewId() };
            foreach (string k in new[] { "rc", "re", "rcg", "reg", "rce", "ree", "tg", "te" }) m[k] = J.L(t[k]);
            int n = 1;
            foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)t["items"]) { m["ii" + n] = long.Parse(kv.Key); m["a" + n] = J.L(kv.Value); n++; }
            m["sa"] = J.T(startAt);
            return m;
        }

        JsonObject NewNpcMission(Ctx c)
        {
            JsonObject t = Pick(J.Objs(seed.Rules["npc_mission_pool"]).Where(m => J.L(m["ul"]) <= J.L(c.U["l"])).ToList());
            long sa = c.T + seed.Timer("npc_mission");
            return new JsonObject
            {
                ["id"] = c.A.NewId(), ["sa"] = sa, ["ea"] = sa + seed.Timer("npc_mission_stay"), ["ul"] = J.L(t["ul"]),
                ["rc"] = J.L(t["rc"]), ["re"] = J.L(t["re"]), ["ii"] = J.L(t["ii"]), ["a"] = J.L(t["a"])
            };
        }

        JsonObject NewCarMission(Ctx c)
        {
            JsonObject m = (JsonObject)J.C(seed.Rules["car_mission"]);
            m["id"] = c.A.NewId(); m["ea"] = c.T + seed.Timer("car_mission"); m["ir"] = 0; m["ci"] = new JsonArray();
            foreach (JsonObject s in J.Objs(m["sa"])) s["id"] = c.A.NewId();
            return m;
        }

        static string NewRewardCode(Random rng) { return rng.Next(100000, 999999).ToString() + rng.Next(100000, 999999).ToString(); }

        /// <summary>Storage info of a level: its size now and the price of the next expansion.</summary>
        JsonObject StorageInfo(bool fridge, long lv)
        {
            JsonArray levels = (JsonArray)seed.Rules["storage"][fridge ? "fridge" : "inventory"];
            JsonObject now = (JsonObject)levels[(int)lv - 1];
            JsonObject next = lv < levels.Count ? now : null;
            JsonObject req = new JsonObject();
            if (next != null) foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)next["require"]) req[kv.Key] = J.L(kv.Value).ToString();
            return new JsonObject
            {
                ["id"] = fridge ? 2 : 1, ["size"] = J.L(now["size"]), ["lv"] = lv, ["coin"] = next == null ? 0 : J.L(next["coin"]), ["require_item_ids"] = req
            };
        }

        JsonObject NextRoom(long size)
        {
            return J.Objs(seed.Rules["rooms"]).FirstOrDefault(r => J.L(r["size"]) == size + 1);
        }

        // ---- the user and the others -----------------------------------------------------------------------------

        Account NewAccount(string name, string language, double now)
        {
            JsonObject u = (JsonObject)J.C(seed.Root["new_user"]);
            Account a = new Account { U = u, NextId = J.L(u["next_id"]) };
            u.Remove("next_id");
            u["id"] = nextUserId++;
            u["n"] = string.IsNullOrEmpty(name) ? "Restaurant" : name;
            if (!string.IsNullOrEmpty(language)) u["la"] = language;
            u["etnl"] = J.L(Level(J.L(u["l"]))["exp_req"]);
            u["ura"] = new JsonArray();
            u["i_i"] = StorageInfo(false, 1);
            u["f_i"] = StorageInfo(true, 1);
            if (NextRoom(J.L(u["rd"]["size"])) is JsonObject room) u["rur"] = new JsonObject { ["level"] = J.L(room["level"]), ["coin"] = J.L(room["coin"]) };
            Ctx c = new Ctx { A = a, Now = now, P = new Dictionary<string, string>() };
            UnlockRecipes(c);
            foreach (JsonObject s in J.Objs(u["sia"])) EnsureDrops(c, s);
            u["ma"] = J.Arr(Enumerable.Range(0, J.I(seed.Rules["missions_open"])).Select(_ => (JsonNode)NewMission(c, now)));
            u["grc"] = NewRewardCode(rng);
            u["grct"] = c.T + seed.Timer("real_coin_customer");
            u["grca"] = J.L(seed.Rules["real_coin_customer_amount"]);
            JsonArray candidates = (JsonArray)seed.Rules["staff_candidates"];
            u["gst"] = c.T + seed.Timer("staff_candidate");
            u["gsi"] = J.L(candidates[0]);
            JsonObject drop = (JsonObject)seed.Rules["drop_item"];
            u["fpc"] = 0; u["gnin"] = J.L(drop["first"]); u["gnii"] = J.L(drop["items"][0]);
            u["ga"] = new JsonArray();
            foreach (JsonObject g in J.Objs(seed.Rules["welcome_gifts"])) GiftFromRule(c, g);
            u["aa"] = J.Arr(J.Objs(seed.Rules["achievements"]).Where(r => J.L(r["l"]) == 1).Select(r => (JsonNode)AchievementRow(a, r)));
            u["dldia"] = J.C(seed.Rules["dldia"]);
            u["nm"] = NewNpcMission(c);
            Rollover(c);
            accounts[a.Id] = a;
            if (pastTutorial)
                for (int step = 1; step <= 7; step++) ApplyTutorialStep(c, step);
            return a;
        }

        static bool IsFriend(JsonObject row) { string s = J.S(row["s"]); return s == "confirm_friend" || s == "accept"; }

        JsonObject FriendRow(Account other, string status, long from, long to)
        {
            return new JsonObject
            {
                ["gui"] = other.Id, ["n"] = J.S(other.U["n"]), ["l"] = J.L(other.U["l"]), ["received_mission_count"] = 0,
                ["s"] = status, ["fui"] = from, ["tui"] = to, ["fb_id"] = J.S(other.U["fb_id"]) ?? ""
            };
        }

        /// <summary>The lists the server computes: the global list, rankings, and the names in the friend rows.</summary>
        void Refresh(Ctx c)
        {
            Account me = c.A;
            foreach (JsonObject row in J.Objs(me.U["fa"]))
                if (accounts.TryGetValue(J.I(row["gui"]), out Account o)) { row["n"] = J.S(o.U["n"]); row["l"] = J.L(o.U["l"]); row["fb_id"] = J.S(o.U["fb_id"]) ?? ""; }
            me.U["gma"] = J.Arr(accounts.Values.Where(a => a != me).OrderByDescending(a => J.L(a.U["l"])).ThenBy(a => a.Id).Take(20)
                .Select(a => (JsonNode)new JsonObject { ["gui"] = a.Id, ["n"] = J.S(a.U["n"]), ["l"] = J.L(a.U["l"]), ["fb_id"] = J.S(a.U["fb_id"]) ?? "" }));
            long period = seed.Timer("ranking_period");
            List<Account> all = accounts.Values.OrderByDescending(a => J.L(a.U["rs"])).ThenBy(a => a.Id).ToList();
            me.U["grk"] = new JsonObject
            {
                ["remain_time"] = period - (c.T % period), ["my_ranking"] = all.IndexOf(me) + 1,
                ["ranking_array"] = J.Arr(all.Take(50).Select((a, i) => (JsonNode)new JsonObject
                {
                    ["id"] = a.Id, ["s"] = J.L(a.U["rs"]), ["r"] = i + 1, ["n"] = J.S(a.U["n"]), ["l"] = J.L(a.U["l"]), ["fb_id"] = J.S(a.U["fb_id"]) ?? ""
                }))
            };
            HashSet<int> friends = new HashSet<int>(J.Objs(me.U["fa"]).Where(IsFriend).Select(r => J.I(r["gui"])));
            List<Account> circle = all.Where(a => a == me || friends.Contains(a.Id)).ToList();
            me.U["frk"] = new JsonObject
            {
                ["my_ranking"] = circle.IndexOf(me) + 1,
                ["ranking_array"] = J.Arr(circle.Select((a, i) => (JsonNode)new JsonObject { ["id"] = a.Id, ["s"] = J.L(a.U["rs"]), ["r"] = i + 1, ["l"] = J.L(a.U["l"]) }))
            };
            c.Touch("fa", "gma", "grk", "frk", "rs");
        }

        /// <summary>Another player's restaurant as FriendUserData reads it (friend_user).</summary>
        static JsonObject FriendUser(Account a)
        {
            JsonObject f = new JsonObject();
            foreach (string k in new[] { "id", "idp", "n", "l", "bi", "ci", "fb_id", "ura", "ix", "iy", "ir", "fx", "fy", "fr", "sx", "sy", "sr", "mx", "my", "rd", "fia", "dia", "msa" })
                f[k] = J.C(a.U[k]);
            f["saia"] = J.Arr(J.Objs(a.U["saa"]).Select(s => (JsonNode)new JsonObject
            {
                ["slot_id"] = J.L(s["slot_id"]), ["staff_instance"] = J.C(J.Find(a.U["sia"], "id", J.L(s["staff_instance_id"])))
            }).Where(n => n["staff_instance"] != null));
            return f;
        }

        JsonArray MarketOf(long ownerId)
        {
            if (ownerId == J.L(seed.Root["default_friend"]["id"])) return defaultFriendMarket;
            if (accounts.TryGetValue((int)ownerId, out Account a)) return (JsonArray)a.U["msa"];
            throw new Refuse(Err.NotFound, "no shop " + ownerId);
        }

        Account Other(long id)
        {
            if (accounts.TryGetValue((int)id, out Account a)) return a;
            throw new Refuse(Err.NotFound, "no user " + id);
        }
    }
}
