// Stand-in for the game's server: the facility/*, decoration/* and supplier/* endpoints (buying, cooking, deliveries).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed partial class Game
    {
        static readonly string[] PriceKeys = { "c", "rc", "fp", "c1", "c2", "c3", "e" };

        void RegisterProduction()
        {
            On("facility/produce", FacilityProduce);
            On("facility/collect", FacilityCollect);
            On("facility/instant-complete", c =>
            {
                JsonObject f = FacilityInstance(c);
                JsonObject p = J.Objs(f["pd"]).Where(x => J.D(x["ft"]) > c.Now).OrderBy(x => J.D(x["ft"])).FirstOrDefault()
                               ?? throw new Refuse(Err.NotReady, "nothing in production");
                double ft = J.D(p["ft"]), saved = ft - c.Now;
                Pay(c, "rc", Math.Max(1, (long)Math.Ceiling(saved / 300)));
                foreach (JsonObject x in J.Objs(f["pd"])) if (J.D(x["ft"]) > ft) x["ft"] = Round(J.D(x["ft"]) - saved);
                p["ft"] = Round(c.Now);
                c.Touch("fia");
            });
            On("facility/unlock-slot", c =>
            {
                JsonObject f = FacilityInstance(c);
                if (J.L(f["nos"]) >= J.L(seed.Rules["facility_slots"]["max"])) throw new Refuse(Err.Limit, "all slots open");
                Pay(c, "rc", J.L(seed.Root["constants"]["unlock_facility_slot_real_coin"]));
                J.Add(f, "nos", 1);
                c.Touch("fia");
            });
            On("facility/buy", c =>
            {
                JsonObject data = seed.Facility(c.Int("facility_id")) ?? throw new Refuse(Err.NotFound, "no facility " + c.P["facility_id"]);
                if (J.L(data["ul"]) > J.L(c.U["l"])) throw new Refuse(Err.Limit, "level too low");
                PayType(c, J.S(data["pt"]), J.L(data["pa"]));
                JsonObject f = new JsonObject
                {
                    ["id"] = c.A.NewId(), ["fi"] = J.L(data["id"]), ["x"] = c.Int("x", 0), ["y"] = c.Int("y", 0), ["r"] = c.Int("rotation", 1),
                    ["ii"] = c.Int("in_inventory", 0), ["nos"] = J.L(seed.Rules["facility_slots"]["start"]), ["pd"] = new JsonArray()
                };
                ((JsonArray)c.U["fia"]).Add(f);
                c.Data["new_instance"] = J.C(f);
                Untouch(c, "fia");      // the client adds the instance and takes the price itself
            });
            On("facility/edit", c => EditInstance(c, FacilityInstance(c)));
            On("decoration/buy", c =>
            {
                JsonObject data = seed.Decoration(c.Int("decoration_id")) ?? throw new Refuse(Err.NotFound, "no decoration " + c.P["decoration_id"]);
                if (J.L(data["ul"]) > J.L(c.U["l"])) throw new Refuse(Err.Limit, "level too low");
                if (J.L(data["sa"]) != -1 && (c.Now < J.L(data["sa"]) || c.Now > J.L(data["ea"]))) throw new Refuse(Err.Limit, "not on sale now");
                if (J.Objs(c.U["dia"]).Count(d => J.L(d["di"]) == J.L(data["id"])) >= J.L(data["ol"])) throw new Refuse(Err.Limit, "own limit reached");
                PayType(c, J.S(data["pt"]), J.L(data["pa"]));
                JsonObject d = new JsonObject
                {
                    ["id"] = c.A.NewId(), ["di"] = J.L(data["id"]), ["x"] = c.Int("x", 0), ["y"] = c.Int("y", 0), ["r"] = c.Int("rotation", 1), ["ii"] = c.Int("in_inventory", 0)
                };
                ((JsonArray)c.U["dia"]).Add(d);
                c.Data["new_instance"] = J.C(d);
                Untouch(c, "dia");
            });
            On("decoration/edit", c =>
            {
                long id = c.Has("decoration_instance_id") ? c.Int("decoration_instance_id") : c.Int("id");
                EditInstance(c, J.Find(c.U["dia"], "id", id) ?? throw new Refuse(Err.NotFound, "no decoration instance " + id));
            });
            On("supplier/produce", SupplierProduce);
            On("supplier/collect", c =>
            {
                JsonObject s = SupplierInstance(c, c.Int("supplier_index"));
                string idx = c.Int("production_index").ToString();
                JsonObject p = s["pd"][idx] as JsonObject ?? throw new Refuse(Err.NotFound, "no delivery " + idx);
                if (!c.Due(J.D(p["ft"]))) throw new Refuse(Err.NotReady, "delivery not there yet");
                NeedRoom(c, J.L(p["id"]), J.L(p["a"]));
                AddItem(c, J.L(p["id"]), J.L(p["a"]));
                ((JsonObject)s["pd"]).Remove(idx);
                Progress(c, "supplier_collect");
                c.Data["supplier_slot_arr"] = J.C(c.U["ssa"]);
                c.Data["item_instance_arr"] = ItemsOf(c, J.L(p["id"]));
                Untouch(c, "iia");
            });
            On("supplier/unlock-slot", c =>
            {
                JsonObject s = SupplierInstance(c, c.Int("index"));
                if (J.L(s["nos"]) >= J.L(seed.Rules["supplier_slots"]["max"])) throw new Refuse(Err.Limit, "all slots open");
                Pay(c, "rc", J.L(seed.Root["constants"]["unlock_supplier_slot_real_coin"]));
                J.Add(s, "nos", 1);
                c.Touch("ssa");
            });
            On("supplier/instant-complete", c =>
            {
                JsonObject s = SupplierInstance(c, c.Int("supplier_index"));
                JsonObject p = s["pd"][c.Int("production_index").ToString()] as JsonObject ?? throw new Refuse(Err.NotFound, "no delivery");
                double remain = J.D(p["ft"]) - c.Now;
                if (remain <= 0) throw new Refuse(Err.NotReady, "already delivered");
                Pay(c, "rc", Math.Max(1, (long)Math.Ceiling(remain / 300)));
                p["ft"] = Round(c.Now);
                c.Touch("ssa");
            });
        }

        static double Round(double t) { return Math.Round(t, 3); }

        static void Untouch(Ctx c, params string[] more)
        {
            c.Changed.RemoveAll(k => PriceKeys.Contains(k) || more.Contains(k));
        }

        JsonObject FacilityInstance(Ctx c)
        {
            long id = c.Int("facility_instance_id");
            return J.Find(c.U["fia"], "id", id) ?? throw new Refuse(Err.NotFound, "no facility instance " + id);
        }

        JsonObject SupplierInstance(Ctx c, long index)
        {
            return J.Find(c.U["ssa"], "i", index) ?? throw new Refuse(Err.NotFound, "no supplier " + index);
        }

        void EditInstance(Ctx c, JsonObject inst)
        {
            inst["x"] = c.Int("x", J.L(inst["x"])); inst["y"] = c.Int("y", J.L(inst["y"]));
            inst["r"] = c.Int("rotation", J.L(inst["r"])); inst["ii"] = c.Int("in_inventory", J.L(inst["ii"]));
        }

        /// <summary>[{id, a}] with the absolute amounts of the given items.</summary>
        JsonArray ItemsOf(Ctx c, params long[] ids)
        {
            return J.Arr(ids.Distinct().Select(id => (JsonNode)new JsonObject { ["id"] = id, ["a"] = Have(c.A, id) }));
        }

        /// <summary>The active staff's skills as the client pools them: one per icon id, the larger v2 kept.</summary>
        IEnumerable<JsonObject> ActiveSkills(Account a)
        {
            Dictionary<long, JsonObject> byIcon = new Dictionary<long, JsonObject>();
            foreach (JsonObject slot in J.Objs(a.U["saa"]))
            {
                JsonObject s = J.Find(a.U["sia"], "id", J.L(slot["staff_instance_id"]));
                if (s == null) continue;
                JsonObject data = seed.Staff(J.L(s["si"]));
                for (int k = 1; k <= 3; k++)
                {
                    if (J.L(s["us" + k]) == 0) continue;
                    JsonObject skill = seed.Skill(J.L(data["s" + k + "i"]));
                    long icon = J.L(skill["ii"]);
                    if (!byIcon.TryGetValue(icon, out JsonObject had) || J.L(skill["v2"]) > J.L(had["v2"])) byIcon[icon] = skill;
                }
            }
            return byIcon.Values;
        }

        long Shortened(Account a, long duration, string type, long v1)
        {
            JsonObject skill = ActiveSkills(a).FirstOrDefault(s => J.S(s["t"]) == type && J.L(s["v1"]) == v1);
            return skill == null ? duration : duration - (long)Math.Round(duration * (J.L(skill["v2"]) / 100.0), MidpointRounding.ToEven);
        }

        /// <summary>Cooking: the slots of a facility run one after the other, so a new dish starts when the last one ends.</summary>
        void FacilityProduce(Ctx c)
        {
            JsonObject f = FacilityInstance(c);
            JsonObject recipe = seed.Recipe(c.Int("recipe_id")) ?? throw new Refuse(Err.NotFound, "no recipe " + c.P["recipe_id"]);
            if (J.L(recipe["fi"]) != J.L(f["fi"])) throw new Refuse(Err.NotFound, "recipe of another facility");
            if (!J.A(c.U["ura"]).Any(n => J.L(n) == J.L(recipe["id"]))) throw new Refuse(Err.Limit, "recipe locked");
            JsonArray pd = (JsonArray)f["pd"];
            if (pd.Count >= J.L(f["nos"])) throw new Refuse(Err.Limit, "no free slot");
            Dictionary<long, long> need = J.Objs(recipe["r"]).ToDictionary(r => J.L(r["i"]), r => J.L(r["a"]));
            if (c.Int("use_real_coin", 0) == 1) Pay(c, "rc", MissingCost(c.A, need, true));
            else foreach (KeyValuePair<long, long> kv in need) TakeItems(c, kv.Key, kv.Value);
            long d = Shortened(c.A, J.L(recipe["d"]), "dec-facility", J.L(f["fi"]));
            double start = Math.Max(c.Now, J.Objs(pd).Select(x => J.D(x["ft"])).DefaultIfEmpty(c.Now).Max());
            long slot = Enumerable.Range(1, 10).First(i => !J.Objs(pd).Any(x => J.L(x["i"]) == i));
            pd.Add(new JsonObject { ["i"] = slot, ["id"] = J.L(recipe["pii"]), ["d"] = d, ["ft"] = Round(start + d), ["a"] = J.L(recipe["pa"]) });
            c.Data["production_data"] = J.C(pd);
        }

        /// <summary>Collects every finished dish that fits in the inventory; may add the drop item the client asked for.</summary>
        void FacilityCollect(Ctx c)
        {
            JsonObject f = FacilityInstance(c);
            JsonArray pd = (JsonArray)f["pd"];
            List<long> got = new List<long>();
            int done = 0;
            foreach (JsonObject p in J.Objs(pd).ToList())
            {
                if (!c.Due(J.D(p["ft"]))) continue;
                done++;
                if (!Fits(c.A, J.L(p["id"]), J.L(p["a"]))) continue;
                AddItem(c, J.L(p["id"]), J.L(p["a"]));
                got.Add(J.L(p["id"]));
                pd.Remove(p);
            }
            if (done == 0) throw new Refuse(Err.NotReady, "nothing to collect yet");
            if (got.Count == 0) throw new Refuse(Err.Full, "inventory full");
            long before = J.L(c.U["fpc"]), batches = got.Count;
            JsonObject drop = (JsonObject)seed.Rules["drop_item"];
            if (c.Int("with_drop_item", 0) == 1 && before >= J.L(c.U["gnin"]) && Fits(c.A, J.L(c.U["gnii"]), 1))
            {
                long item = J.L(c.U["gnii"]);
                AddItem(c, item, 1);
                got.Add(item);
                JsonArray items = (JsonArray)drop["items"];
                c.U["gnii"] = J.L(items[(items.Select(J.L).ToList().IndexOf(item) + 1) % items.Count]);
                c.U["gnin"] = before + batches + J.L(drop["step"]);
            }
            c.U["fpc"] = before + batches;
            c.Touch("fpc", "gnin", "gnii");
            Progress(c, "facility_collect", batches);
            c.Data["production_data"] = J.C(pd);
            c.Data["item_instance_arr"] = ItemsOf(c, got.ToArray());
        }

        /// <summary>An order from the supplier of the item's material type (index 1 meat, 2 non-meat, 3 other).</summary>
        void SupplierProduce(Ctx c)
        {
            JsonObject data = seed.Supplier(c.Int("supplier_id")) ?? throw new Refuse(Err.NotFound, "no supplier " + c.P["supplier_id"]);
            if (J.L(data["ul"]) > J.L(c.U["l"])) throw new Refuse(Err.Limit, "level too low");
            long index = Array.IndexOf(new[] { "material-meat", "material-nonmeat", "material-other" }, J.S(seed.Item(J.L(data["pii"]))["t"])) + 1;
            JsonObject s = SupplierInstance(c, index);
            JsonObject pd = (JsonObject)s["pd"];
            if (pd.Count >= J.L(s["nos"])) throw new Refuse(Err.Limit, "no free slot");
            Pay(c, "c", J.L(data["p"]));
            long d = Shortened(c.A, J.L(data["d"]), "dec-suppiler", index);
            long slot = Enumerable.Range(1, (int)J.L(s["nos"])).First(i => pd[i.ToString()] == null);
            pd[slot.ToString()] = new JsonObject { ["id"] = J.L(data["pii"]), ["d"] = d, ["ft"] = Round(c.Now + d), ["a"] = J.L(data["pa"]) };
            c.Data["supplier_slot_arr"] = J.C(c.U["ssa"]);
        }
    }
}
