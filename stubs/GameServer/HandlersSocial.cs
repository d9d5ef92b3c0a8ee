// Stand-in for the game's server: the friend/*, gift/claim and market/* endpoints (friends, help requests, mail gifts, the market).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed partial class Game
    {
        void RegisterSocial()
        {
            // A request shows as "request" on both sides; the answer turns it into "confirm_friend" for the one who
            // answered and "accept" or "reject" for the one who asked, who then confirms it. The seeded players accept at once.
            // fui/tui name who sent what the row says: the asker (request), the one who answered (accept, reject).
            On("friend/request", c =>
            {
                Account other = Other(c.Int("to_game_user_id"));
                if (other == c.A) throw new Refuse(Err.Limit, "that is you");
                if (Row(c.A, other.Id) != null) throw new Refuse(Err.Limit, "already a friend or asked");
                if (other.Bot)
                {
                    SetRow(c.A, FriendRow(other, "accept", other.Id, c.A.Id));
                    SetRow(other, FriendRow(c.A, "confirm_friend", c.A.Id, other.Id));
                }
                else
                {
                    SetRow(c.A, FriendRow(other, "request", c.A.Id, other.Id));
                    SetRow(other, FriendRow(c.A, "request", c.A.Id, other.Id));
                }
                c.Payload = J.C(c.U["fa"]);
            });
            On("friend/reply", c =>
            {
                Account other = Other(c.Int("from_game_user_id"));
                JsonObject row = Row(c.A, other.Id);
                if (row == null || J.S(row["s"]) != "request" || J.L(row["fui"]) != other.Id) throw new Refuse(Err.NotFound, "no request from " + other.Id);
                if (c.Int("answer") == 1)
                {
                    SetRow(c.A, FriendRow(other, "confirm_friend", other.Id, c.A.Id));
                    SetRow(other, FriendRow(c.A, "accept", c.A.Id, other.Id));
                }
                else
                {
                    DropRow(c.A, other.Id);
                    SetRow(other, FriendRow(c.A, "reject", c.A.Id, other.Id));
                }
                c.Payload = J.C(c.U["fa"]);
            });
            On("friend/confirm", c =>
            {
                long to = c.Int("to_game_user_id");
                JsonObject row = Row(c.A, to);
                string s = J.S(row?["s"]);
                if (s == "accept") row["s"] = "confirm_friend";
                else if (s == "reject") DropRow(c.A, to);
                else throw new Refuse(Err.NotFound, "nothing to confirm from " + to);
                c.Payload = J.C(c.U["fa"]);
            });
            On("friend/assign-mission", c =>
            {
                Account other = Other(c.Int("to_game_user_id"));
                JsonObject row = Row(c.A, other.Id);
                if (row == null || !IsFriend(row)) throw new Refuse(Err.NotFound, "not a friend");
                if (J.L(c.U["tfmc"]) >= J.L(c.U["fml"])) throw new Refuse(Err.Limit, "no more help requests today");
                if (J.Objs(c.U["fm"]).Any(m => J.L(m["fui"]) == c.A.Id && J.L(m["tui"]) == other.Id)) throw new Refuse(Err.Limit, "already asked");
                long item = c.Int("item_id"), amount = c.Int("amount");
                if (seed.Item(item) == null || amount <= 0) throw new Refuse(Err.NotFound, "no such item or amount");
                JsonObject fm = new JsonObject { ["id"] = nextFriendMissionId++, ["tui"] = other.Id, ["fui"] = c.A.Id, ["ii"] = item, ["ia"] = amount, ["s"] = "request" };
                ((JsonArray)c.U["fm"]).Add(fm);
                ((JsonArray)other.U["fm"]).Add(J.C(fm));
                J.Add(c.U, "tfmc", 1);
                c.Touch("tfmc", "fm");
                c.Data["friend_mission"] = J.C(fm);
            });
            On("friend/complete-mission", c =>
            {
                Account from = Other(c.Int("from_game_user_id"));
                JsonObject fm = HelpRequest(c.A, from.Id, c.A.Id, "request");
                long item = J.L(fm["ii"]), amount = J.L(fm["ia"]), price = J.L(seed.Item(item)["p"]);
                TakeItems(c, item, amount);
                AddCurrency(c, 1, (long)Math.Floor(1.75 * price * amount));
                AddExp(c, (long)Math.Floor(0.35f * price * amount));
                DropHelp(c.A, from.Id, c.A.Id);
                DropHelp(from, from.Id, c.A.Id);
                NewGift(from, "item", item, amount, 11, c.A.Id);
                c.Touch("fm");
            });
            On("friend/reject-mission", c =>
            {
                Account from = Other(c.Int("from_game_user_id"));
                HelpRequest(c.A, from.Id, c.A.Id, "request")["s"] = "reject";
                JsonObject theirs = J.Objs(from.U["fm"]).FirstOrDefault(m => J.L(m["fui"]) == from.Id && J.L(m["tui"]) == c.A.Id);
                if (theirs != null) theirs["s"] = "reject";
                c.Touch("fm");
            });
            On("friend/cancel-mission", c =>
            {
                long to = c.Int("to_game_user_id");
                HelpRequest(c.A, c.A.Id, to, null);
                DropHelp(c.A, c.A.Id, to);
                if (accounts.TryGetValue((int)to, out Account other)) DropHelp(other, c.A.Id, to);
                c.Touch("fm");
            });
            On("gift/claim", GiftClaim);
            On("market/unlock-slot", c =>
            {
                JsonArray msa = (JsonArray)c.U["msa"];
                if (msa.Count >= J.L(seed.Root["constants"]["market_slot_max"])) throw new Refuse(Err.Limit, "all stall slots open");
                Pay(c, "rc", J.L(seed.Root["constants"]["unlock_market_slot_real_coin"]));
                long i = J.Objs(msa).Select(s => J.L(s["i"])).DefaultIfEmpty(0).Max() + 1;
                msa.Add(new JsonObject { ["id"] = c.A.NewId(), ["i"] = i, ["s"] = "empty" });
                c.Touch("msa");
            });
            On("market/set-item", c =>
            {
                JsonObject slot = Stall(c);
                if (J.S(slot["s"]) != "empty") throw new Refuse(Err.Limit, "slot not empty");
                long item = c.Int("item_id"), amount = c.Int("amount"), price = c.Int("price");
                if (seed.Item(item) == null || amount <= 0 || price <= 0) throw new Refuse(Err.NotFound, "no such item, amount or price");
                TakeItems(c, item, amount);
                slot["s"] = "on_sale"; slot["ii"] = item; slot["a"] = amount; slot["p"] = price;
                c.Touch("msa");
                Progress(c, "market_set");
            });
            On("market/collect-money", c =>
            {
                JsonObject slot = Stall(c);
                if (J.S(slot["s"]) != "sold_out") throw new Refuse(Err.NotReady, "nothing sold in that slot");
                AddCurrency(c, 1, J.L(slot["p"]));
                Empty(slot);
                c.Touch("msa");
            });
            On("market/buy-item", c =>
            {
                long owner = c.Int("shop_owner_id");
                if (owner == c.A.Id) throw new Refuse(Err.Limit, "your own stall");
                JsonArray msa = MarketOf(owner);
                JsonObject slot = J.Find(msa, "i", c.Int("index")) ?? throw new Refuse(Err.NotFound, "no such slot");
                if (J.S(slot["s"]) != "on_sale") throw new Refuse(Err.Sold, "already sold");
                long item = J.L(slot["ii"]), amount = J.L(slot["a"]);
                NeedRoom(c, item, amount);
                Pay(c, "c", J.L(slot["p"]));
                AddItem(c, item, amount);
                slot["s"] = "sold_out";
                c.Data["market_slot_arr"] = J.C(msa);
            });
            On("market/list", c => c.Payload = J.C(MarketOf(c.Int("shop_owner_id"))));
        }

        static JsonObject Row(Account a, long other) { return J.Find(a.U["fa"], "gui", other); }
        static void SetRow(Account a, JsonObject row)
        {
            JsonArray fa = (JsonArray)a.U["fa"];
            JsonObject old = J.Find(fa, "gui", J.L(row["gui"]));
            if (old != null) fa[fa.IndexOf(old)] = row; else fa.Add(row);
        }
        static void DropRow(Account a, long other) { JsonArray fa = (JsonArray)a.U["fa"]; fa.Remove(J.Find(fa, "gui", other)); }

        static JsonObject HelpRequest(Account a, long from, long to, string status)
        {
            return J.Objs(a.U["fm"]).FirstOrDefault(m => J.L(m["fui"]) == from && J.L(m["tui"]) == to && (status == null || J.S(m["s"]) == status))
                   ?? throw new Refuse(Err.NotFound, "no help request from " + from + " to " + to);
        }
        static void DropHelp(Account a, long from, long to)
        {
            JsonArray fm = (JsonArray)a.U["fm"];
            foreach (JsonObject m in J.Objs(fm).Where(m => J.L(m["fui"]) == from && J.L(m["tui"]) == to).ToList()) fm.Remove(m);
        }

        JsonObject Stall(Ctx c)
        {
            long index = c.Int("index");
            return J.Find(c.U["msa"], "i", index) ?? throw new Refuse(Err.NotFound, "no stall slot " + index);
        }
        static void Empty(JsonObject slot) { slot["s"] = "empty"; slot.Remove("ii"); slot.Remove("a"); slot.Remove("p"); }

        /// <summary>One gift, or a comma-separated list (the batch skips what does not fit).</summary>
        void GiftClaim(Ctx c)
        {
            JsonArray ga = (JsonArray)c.U["ga"];
            List<long> ids = c.Str("gift_id").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => long.Parse(s.Trim())).ToList();
            if (ids.Count == 0) throw new Refuse(Err.Malformed, "no gift_id");
            long clothCoin = 0;
            int claimed = 0;
            foreach (long id in ids)
            {
                JsonObject g = J.Find(ga, "id", id);
                if (g == null) { if (ids.Count == 1) throw new Refuse(Err.Claimed, "no such gift (already claimed?)"); continue; }
                int type = RewardType(g["t"]);
                if (type == 2 && !Fits(c.A, J.L(g["gi"]), J.L(g["a"])))
                {
                    if (ids.Count == 1) throw new Refuse(Err.Full, "storage full");
                    continue;
                }
                clothCoin += Grant(c, type, J.L(g["gi"]), J.L(g["a"]));
                ga.Remove(g);
                claimed++;
            }
            if (claimed == 0) throw new Refuse(Err.Full, "nothing could be claimed");
            c.Touch("ga");
            c.Data["reward_cloth_coin"] = clothCoin;
        }
    }
}
