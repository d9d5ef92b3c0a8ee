// Stand-in for the game's server: the user/* endpoints (account, login, room and layout, rewards, draws, ranking).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed partial class Game
    {
        void RegisterUser()
        {
            On("user/create", Create, noUser: true);
            On("user/login", Login, noUser: true);
            On("user/re-login", c => { Rollover(c); Tick(c); Refresh(c); c.Data["user"] = J.C(c.U); });
            On("user/check-game-user-token", c =>
            {
                string token = c.Str("game_user_token").Trim();
                if (token == "") throw new Refuse(Err.Blank, "empty game_user_token");
                Account a = accounts.Values.FirstOrDefault(x => !x.Bot && J.S(x.U["fb_id"]) == token);
                c.Data["result"] = a == null ? -1 : a.Id;
            }, noUser: true);
            On("user/update-game-user-token", c =>
            {
                string token = c.Str("game_user_token");
                if (token == "") throw new Refuse(Err.Malformed, "empty game_user_token");
                if (accounts.Values.Any(x => x != c.A && J.S(x.U["fb_id"]) == token)) throw new Refuse(Err.Limit, "that Facebook id is bound to another account");
                c.U["fb_id"] = token; c.A.FbAccessToken = c.P.TryGetValue("game_user_access_token", out string at) ? at : null;
                c.Touch("fb_id");
            });
            On("user/transfer-device-facebook", c =>
            {
                string token = c.Str("game_user_token");
                c.A = accounts.Values.FirstOrDefault(x => !x.Bot && token != "" && J.S(x.U["fb_id"]) == token)
                      ?? throw new Refuse(Err.NotFound, "no account bound to that Facebook id");
                c.A.Device = c.P.GetValueOrDefault("device_id");
                Rollover(c); Tick(c); Refresh(c);
                c.Data["user"] = J.C(c.U);
            }, noUser: true);
            On("user/list-completed-achievement", c => c.Payload = J.Arr(c.A.CompletedAids.Select(s => (JsonNode)s)));
            // The request layer may send it before an account exists: then there is nothing to store.
            On("user/update-notification-token", c =>
            {
                string token = new[] { "notification_token", "push_token", "device_token" }.Where(c.Has).Select(k => c.P[k]).FirstOrDefault();
                if (c.A != null && token != null) c.A.PushToken = token;
            }, noUser: true);
            On("user/unlock", UnlockStorage);
            On("user/unlock-room", UnlockRoom);
            On("user/set-room-data", SetRoomData);
            On("user/batch-edit", BatchEdit);
            On("user/edit-banner", c => EditOwned(c, "banner", "bi"));
            On("user/edit-carpet", c => EditOwned(c, "carpet", "ci"));
            On("user/edit-special-facility", c =>
            {
                JsonObject e = new JsonObject { ["id"] = c.Int("id", 0), ["type"] = c.Str("type"), ["x"] = c.Int("x"), ["y"] = c.Int("y"), ["rotation"] = c.Int("rotation", 1), ["in_inventory"] = 0 };
                ApplyEdits(c, new JsonArray(e));
            });
            On("user/edit-name", c =>
            {
                string name = c.Str("name").Trim();
                if (name == "") throw new Refuse(Err.Blank, "empty name");
                c.U["n"] = name; c.Touch("n");
            });
            On("user/get-friend-data", c => c.Data["friend_user"] = FriendUser(Other(c.Int("friend_game_user_id"))));
            On("user/collect-customer-reward", CustomerReward);
            On("user/collect-real-coin-reward", c =>
            {
                if (!c.Due(J.L(c.U["grct"]))) throw new Refuse(Err.NotReady, "no gem customer yet");
                AddCurrency(c, 2, J.L(c.U["grca"]));
                c.U["grct"] = c.T + seed.Timer("real_coin_customer");
                c.Touch("grct", "grca");
            });
            On("user/hire-staff", c =>
            {
                if (!c.Due(J.L(c.U["gst"]))) throw new Refuse(Err.NotReady, "no staff candidate yet");
                JsonObject staff = seed.Staff(J.L(c.U["gsi"])) ?? throw new Refuse(Err.NotFound, "no staff " + J.L(c.U["gsi"]));
                PayType(c, J.S(staff["pt"]), J.L(staff["pa"]));
                NewStaff(c, J.L(staff["id"]));
                NextCandidate(c);
            });
            On("user/reject-staff", c =>
            {
                if (!c.Due(J.L(c.U["gst"]))) throw new Refuse(Err.NotReady, "no staff candidate yet");
                NextCandidate(c);
            });
            On("user/list-ranking", c => Refresh(c));
            On("user/lucky-draw", LuckyDraw);
            On("user/daily-lucky-draw", DailyLuckyDraw);
            On("user/get-daily-mission-reward", c =>
            {
                JsonObject m = J.Find(c.U["da"], "id", c.Int("daily_mission_id")) ?? throw new Refuse(Err.NotFound, "no such daily mission");
                if (J.L(m["c"]) != 0) throw new Refuse(Err.Claimed, "already claimed");
                if (J.L(m["p"]) < J.L(m["a"])) throw new Refuse(Err.NotReady, "not done yet");
                m["c"] = 1; c.Touch("da");
                GrantAll(c, m["rd"]);
            });
            On("user/get-achievement-reward", AchievementReward);
            On("user/log-facebook-invite", c =>
            {
                string[] ids = c.Str("fb_ids").Split(',', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0) throw new Refuse(Err.Malformed, "no fb_ids");
                c.A.Invites.AddRange(ids);
                GiftFromRule(c, seed.Rules["invite_reward"]);
                c.Data["request_id"] = c.P.TryGetValue("request_id", out string rid) ? rid : "";
            });
            On("user/claim-rating-reward", c =>
            {
                if (c.A.RatingClaimed) throw new Refuse(Err.Claimed, "rating reward already claimed");
                c.A.RatingClaimed = true;
                GiftFromRule(c, seed.Rules["rating_reward"]);
            });
            On("user/update-unity-ads", c => GiftFromRule(c, seed.Rules["ads_reward"]));
        }

        // ---- account ---------------------------------------------------------------------------------------------

        void Create(Ctx c)
        {
            c.A = NewAccount(c.P.TryGetValue("user_name", out string n) ? n : null, c.P.TryGetValue("language", out string l) ? l : null, c.Now);
            c.A.Device = c.P.GetValueOrDefault("device_id");
            Refresh(c);
            c.Data["user"] = J.C(c.U);
        }

        /// <summary>Login: all the master data and the full user; data is -1 when there is no such account.</summary>
        void Login(Ctx c)
        {
            if (c.A == null) { c.Payload = -1; return; }
            Rollover(c); Tick(c); Refresh(c);
            foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)seed.Root["constants"]) c.Data[kv.Key] = J.C(kv.Value);
            foreach (KeyValuePair<string, JsonNode> kv in seed.Master) c.Data[kv.Key] = J.C(kv.Value);
            c.Data["daily_news_arr"] = J.C(seed.Root["daily_news_arr"]);
            c.Data["user"] = J.C(c.U);
        }

        /// <summary>What time renews: an NPC visitor that left unserved, a car mission past its end.</summary>
        void Tick(Ctx c)
        {
            if (c.U["nm"] is JsonObject nm && c.Now > J.L(nm["ea"])) { c.U["nm"] = NewNpcMission(c); c.Touch("nm"); }
            CarMissionDue(c);
        }

        /// <summary>The car mission: none below its level, a new one once the last is past its end.</summary>
        void CarMissionDue(Ctx c)
        {
            if (c.U["cm"] is JsonObject cm ? c.Now > J.D(cm["ea"]) : J.L(c.U["l"]) >= J.L(seed.Rules["car_mission_level"])) { c.U["cm"] = NewCarMission(c); c.Touch("cm"); }
        }

        void NextCandidate(Ctx c)
        {
            JsonArray list = (JsonArray)seed.Rules["staff_candidates"];
            int at = list.Select(J.L).ToList().IndexOf(J.L(c.U["gsi"]));
            c.U["gsi"] = J.L(list[(at + 1) % list.Count]);
            c.U["gst"] = c.T + seed.Timer("staff_candidate");
            c.Touch("gst", "gsi");
        }

        // ---- storage and room ------------------------------------------------------------------------------------

        /// <summary>Expands the inventory (type 0) or the fridge (type 1): coin and items, or real coin for what is missing.</summary>
        void UnlockStorage(Ctx c)
        {
            bool fridge = c.Int("type") == 1;
            string key = fridge ? "f_i" : "i_i";
            JsonObject info = (JsonObject)c.U[key];
            JsonObject req = (JsonObject)info["require_item_ids"];
            if (req.Count == 0) throw new Refuse(Err.Limit, "storage at its largest");
            Dictionary<long, long> need = req.ToDictionary(kv => long.Parse(kv.Key), kv => J.L(kv.Value));
            long coin = J.L(info["coin"]);
            if (c.Int("use_real_coin", 0) == 1)
            {
                long price = need.Sum(kv => Math.Max(0, kv.Value - Have(c.A, kv.Key)) * 10);
                long have = J.L(c.U["c"]);
                if (coin > have) price += (long)Math.Ceiling((coin - have) / 20.0);
                Pay(c, "rc", price);
                Pay(c, "c", Math.Min(coin, have));
                foreach (KeyValuePair<long, long> kv in need) AddItem(c, kv.Key, -Math.Min(kv.Value, Have(c.A, kv.Key)));
            }
            else
            {
                Pay(c, "c", coin);
                foreach (KeyValuePair<long, long> kv in need) TakeItems(c, kv.Key, kv.Value);
            }
            c.U[key] = StorageInfo(fridge, J.L(info["lv"]) + 1);
            c.Touch(key);
        }

        void UnlockRoom(Ctx c)
        {
            JsonObject rd = (JsonObject)c.U["rd"];
            long size = J.L(rd["size"]);
            JsonObject room = NextRoom(size) ?? throw new Refuse(Err.Limit, "room at its largest");
            if (J.L(c.U["l"]) < J.L(room["level"])) throw new Refuse(Err.Limit, "level too low");
            Pay(c, "c", J.L(room["coin"]));
            long grown = size + 1;
            string floor = J.L(seed.Rules["default_floor"]).ToString(), wall = J.L(seed.Rules["default_wallpaper"]).ToString();
            rd["size"] = grown;
            rd["floor_data"] = J.S(rd["floor_data"]) + string.Concat(Enumerable.Repeat("," + floor, (int)(2 * size + 1)));
            rd["wall_data_l"] = J.S(rd["wall_data_l"]) + "," + wall;
            rd["wall_data_r"] = J.S(rd["wall_data_r"]) + "," + wall;
            // What hangs on a wall moves with it: the left wall is the row y = size-1, the right wall the column x = size-1.
            if (J.L(c.U["my"]) == size - 1) c.U["my"] = grown - 1;
            if (J.L(c.U["mx"]) == size - 1) c.U["mx"] = grown - 1;
            foreach (JsonObject d in J.Objs(c.U["dia"]))
            {
                if (J.S(seed.Decoration(J.L(d["di"]))?["t"]) != "wall_decoration") continue;
                if (J.L(d["y"]) == size - 1) { d["y"] = grown - 1; c.Touch("dia"); }
                if (J.L(d["x"]) == size - 1) { d["x"] = grown - 1; c.Touch("dia"); }
            }
            if (NextRoom(grown) is JsonObject next) { c.U["rur"] = new JsonObject { ["level"] = J.L(next["level"]), ["coin"] = J.L(next["coin"]) }; c.Touch("rur"); }
            c.Touch("rd", "mx", "my");
        }

        void SetRoomData(Ctx c)
        {
            JsonObject rd = (JsonObject)c.U["rd"];
            long size = J.L(rd["size"]);
            Dictionary<string, long> lengths = new Dictionary<string, long> { ["floor_data"] = size * size, ["wall_data_l"] = size, ["wall_data_r"] = size };
            Dictionary<string, string> set = new Dictionary<string, string>();
            foreach (KeyValuePair<string, long> kv in lengths)
            {
                if (!c.Has(kv.Key)) continue;
                string[] ids = c.P[kv.Key].Split(',');
                if (ids.Length != kv.Value || ids.Any(s => !int.TryParse(s.Trim(), out _)))
                    throw new Refuse(Err.Malformed, kv.Key + " must hold " + kv.Value + " integers");
                set[kv.Key] = string.Join(",", ids.Select(s => int.Parse(s.Trim())));
            }
            if (set.Count == 0) throw new Refuse(Err.Malformed, "no room data");
            foreach (KeyValuePair<string, string> kv in set) rd[kv.Key] = kv.Value;
        }

        void BatchEdit(Ctx c)
        {
            JsonArray edits;
            try { edits = JsonNode.Parse(c.Str("json_data")) as JsonArray; }
            catch (System.Text.Json.JsonException) { edits = null; }
            if (edits == null) throw new Refuse(Err.Malformed, "json_data is not a JSON array");
            ApplyEdits(c, edits);
        }

        /// <summary>Moves, turns or stores placed things: facility and decoration instances, and the fixed objects.</summary>
        void ApplyEdits(Ctx c, JsonArray edits)
        {
            List<Action> apply = new List<Action>();
            foreach (JsonObject e in J.Objs(edits))
            {
                long x = J.L(e["x"]), y = J.L(e["y"]), r = J.L(e["rotation"]), ii = J.L(e["in_inventory"]);
                string type = J.S(e["type"]);
                switch (type)
                {
                    case "facility":
                    case "decoration":
                        JsonObject inst = J.Find(c.U[type == "facility" ? "fia" : "dia"], "id", J.L(e["id"]))
                                          ?? throw new Refuse(Err.NotFound, "no " + type + " instance " + J.L(e["id"]));
                        apply.Add(() => { inst["x"] = x; inst["y"] = y; inst["r"] = r; inst["ii"] = ii; });
                        break;
                    case "inventory": apply.Add(() => { c.U["ix"] = x; c.U["iy"] = y; c.U["ir"] = r; }); break;
                    case "fridge": apply.Add(() => { c.U["fx"] = x; c.U["fy"] = y; c.U["fr"] = r; }); break;
                    case "supplier": apply.Add(() => { c.U["sx"] = x; c.U["sy"] = y; c.U["sr"] = r; }); break;
                    case "menu": apply.Add(() => { c.U["mx"] = x; c.U["my"] = y; }); break;
                    default: throw new Refuse(Err.Malformed, "unknown edit type " + type);
                }
            }
            foreach (Action a in apply) a();
        }

        /// <summary>Shows an owned banner or carpet (bi / ci).</summary>
        void EditOwned(Ctx c, string type, string key)
        {
            long id = c.Int("id");
            if (J.S(seed.Decoration(id)?["t"]) != type) throw new Refuse(Err.NotFound, "no " + type + " " + id);
            if (J.Find(c.U["dia"], "di", id) == null) throw new Refuse(Err.NotFound, type + " " + id + " not owned");
            c.U[key] = id; c.Touch(key);
        }

        // ---- rewards ---------------------------------------------------------------------------------------------

        /// <summary>A coin or exp tip: the code is grc under the client's EncryptRJ128 and the hash is its
        /// MD5(prefix + amount + grc + suffix), with the key, IV, prefix and suffix that Customer.cs sends.</summary>
        void CustomerReward(Ctx c)
        {
            long type = c.Int("type"), amount = c.Int("amount");
            if (type != 1 && type != 2) throw new Refuse(Err.Malformed, "type must be 1 or 2");
            if (amount <= 0 || amount > J.L(seed.Rules["customer_reward_max"])) throw new Refuse(Err.Code, "amount out of range");
            if (DecryptRJ128(c.Str("code")) != J.S(c.U["grc"])) throw new Refuse(Err.Code, "reward code does not match");
            string expected = Md5("YOUR_HASH_PREFIX_" + type + amount + J.S(c.U["grc"]) + "YOUR_HASH_SUFFIX");
            if (!string.Equals(c.Str("hash"), expected, StringComparison.OrdinalIgnoreCase)) throw new Refuse(Err.Code, "reward hash does not match");
            AddCurrency(c, type == 1 ? 1 : 7, amount);
            c.U["grc"] = NewRewardCode(rng);
            c.Touch("grc");
            Progress(c, "customer_reward");
        }

        /// <summary>Util.EncryptRJ128 undone: AES-128-CBC with ISO 10126 padding over base64; null when it is not such a text.</summary>
        static string DecryptRJ128(string code)
        {
            try
            {
                using Aes aes = Aes.Create();
                aes.Key = Encoding.UTF8.GetBytes("YOUR_RJ128_KEY16");
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(code), Encoding.UTF8.GetBytes("YOUR_RJ128_IV_16"), PaddingMode.ISO10126));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException) { return null; }
        }

        static string Md5(string s)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        }

        void LuckyDraw(Ctx c)
        {
            JsonObject draw = seed.LuckyDraw(c.Int("id")) ?? throw new Refuse(Err.NotFound, "no lucky draw " + c.P["id"]);
            PayType(c, J.S(draw["pt"]), J.L(draw["p"]));
            JsonObject prize = Pick(J.Objs(seed.Rules["lucky_draw_pools"][J.L(draw["id"]).ToString()]).ToList());
            c.Data["draw_result"] = DrawResult(c, prize);
        }

        JsonObject DrawResult(Ctx c, JsonObject prize)
        {
            string t = J.S(prize["t"]);
            long clothCoin = Grant(c, RewardType(prize["t"]), J.L(prize["i"]), J.L(prize["a"]));
            return new JsonObject { ["t"] = t, ["i"] = J.L(prize["i"]), ["a"] = J.L(prize["a"]), ["g"] = J.L(prize["g"]), ["reward_cloth_coin"] = clothCoin };
        }

        /// <summary>The wheel: the first spin of the day is free, each later one costs as many real coins as spins made.</summary>
        void DailyLuckyDraw(Ctx c)
        {
            long spins = J.L(c.U["ndld"]);
            Pay(c, "rc", spins);
            JsonObject slot = Pick(J.Objs(c.U["dldia"]).ToList());
            Grant(c, RewardType(slot["t"]), J.L(slot["ii"]), J.L(slot["a"]));
            c.U["ndld"] = spins + 1; c.Touch("ndld");
            c.Data["draw_result"] = J.L(slot["id"]);
        }

        void AchievementReward(Ctx c)
        {
            JsonArray aa = (JsonArray)c.U["aa"];
            JsonObject m = J.Find(aa, "id", c.Int("achievement_id")) ?? throw new Refuse(Err.NotFound, "no such achievement");
            if (J.L(m["ic"]) != 0) throw new Refuse(Err.Claimed, "already claimed");
            if (J.L(m["p"]) < J.L(m["a"])) throw new Refuse(Err.NotReady, "not done yet");
            GrantAll(c, m["ra"]);
            c.A.CompletedAids.Add(J.S(m["aid"]));
            JsonObject next = J.Objs(seed.Rules["achievements"]).FirstOrDefault(r => J.L(r["t"]) == J.L(m["t"]) && J.L(r["l"]) == J.L(m["l"]) + 1);
            if (next == null) m["ic"] = 1;
            else aa[aa.IndexOf(m)] = AchievementRow(c.A, next);
            c.Touch("aa");
        }
    }
}
