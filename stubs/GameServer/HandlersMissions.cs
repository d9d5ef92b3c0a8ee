// Stand-in for the game's server: the mission/*, car-mission/*, npc-mission/* and tutorial/complete endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed partial class Game
    {
        void RegisterMissions()
        {
            On("mission/complete", c =>
            {
                JsonArray ma = (JsonArray)c.U["ma"];
                JsonObject m = Mission(c);
                double elapsed = c.Now - J.D(m["sa"]);
                if (!c.Due(J.D(m["sa"]))) throw new Refuse(Err.NotReady, "order not open yet");
                Dictionary<long, long> need = new Dictionary<long, long>();
                for (int k = 1; k <= 6; k++) if (m["ii" + k] != null && J.L(m["a" + k]) > 0) need[J.L(m["ii" + k])] = J.L(m["a" + k]);
                bool rc = c.Int("use_real_coin") == 1;
                Serve(c, need, rc);
                string tier = J.L(m["te"]) > elapsed ? "e" : J.L(m["tg"]) > elapsed ? "g" : "";
                AddCurrency(c, 1, J.L(m["rc" + tier]));
                AddExp(c, J.L(m["re" + tier]));
                ma[ma.IndexOf(m)] = NewMission(c, c.Now + seed.Timer("next_mission"));
                c.Touch("ma");
                Progress(c, "mission_complete");
            });
            On("mission/cancel", c =>
            {
                JsonArray ma = (JsonArray)c.U["ma"];
                ma[ma.IndexOf(Mission(c))] = NewMission(c, c.Now + seed.Timer("next_mission"));
                c.Touch("ma");
            });
            On("car-mission/complete", c =>
            {
                JsonObject cm = c.U["cm"] as JsonObject ?? throw new Refuse(Err.NotFound, "no car mission");
                if (J.L(cm["ir"]) != 0) throw new Refuse(Err.Claimed, "car mission already rewarded");
                long index = c.Int("index");
                JsonObject sub = J.Find(cm["sa"], "i", index) ?? throw new Refuse(Err.NotFound, "no sub-mission " + index);
                JsonArray done = (JsonArray)cm["ci"];
                if (done.Any(n => J.L(n) == index)) throw new Refuse(Err.Claimed, "sub-mission already done");
                if (J.S(sub["t"]) == "star")
                {
                    long id = c.Int("resource_id");
                    JsonObject item = seed.Item(id) ?? throw new Refuse(Err.NotFound, "no item " + id);
                    if (J.L(item["s"]) < J.L(sub["sl"]) || !new[] { "meat", "nonmeat", "drink" }.Contains(J.S(item["t"])))
                        throw new Refuse(Err.Items, "that dish does not meet the star level");
                    TakeItems(c, id, J.L(sub["a"]));
                }
                else TakeItems(c, J.L(sub["ii"]), J.L(sub["a"]));
                done.Add(index);
                AddCurrency(c, 1, J.L(sub["rc"]));
                AddExp(c, J.L(sub["re"]));
                c.Touch("cm");
            });
            On("car-mission/final-complete", c =>
            {
                JsonObject cm = c.U["cm"] as JsonObject ?? throw new Refuse(Err.NotFound, "no car mission");
                if (J.L(cm["ir"]) != 0) throw new Refuse(Err.Claimed, "car mission already rewarded");
                if (J.A(cm["ci"]).Count < J.A(cm["sa"]).Count) throw new Refuse(Err.NotReady, "sub-missions left");
                cm["ir"] = 1;
                AddCurrency(c, 1, J.L(cm["rc"])); AddCurrency(c, 2, J.L(cm["rrc"]));
                AddCurrency(c, 4, J.L(cm["rc1"])); AddCurrency(c, 5, J.L(cm["rc2"])); AddCurrency(c, 6, J.L(cm["rc3"]));
                AddExp(c, J.L(cm["re"]));
                c.Touch("cm");
            });
            On("npc-mission/complete", c =>
            {
                JsonObject nm = c.U["nm"] as JsonObject ?? throw new Refuse(Err.NotFound, "no visitor");
                if (!c.Due(J.L(nm["sa"]))) throw new Refuse(Err.NotReady, "the visitor has not come yet");
                Serve(c, new Dictionary<long, long> { [J.L(nm["ii"])] = J.L(nm["a"]) }, c.Int("use_real_coin", 0) == 1);
                AddCurrency(c, 1, J.L(nm["rc"]));
                AddExp(c, J.L(nm["re"]));
                c.U["nm"] = NewNpcMission(c);
                c.Touch("nm");
            });
            On("npc-mission/cancel", c =>
            {
                if (!(c.U["nm"] is JsonObject)) throw new Refuse(Err.NotFound, "no visitor");
                c.U["nm"] = NewNpcMission(c);
                c.Touch("nm");
            });
            On("tutorial/complete", c =>
            {
                long step = c.Int("step"), ts = J.L(c.U["ts"]);
                if (step > ts + 1 || step > 7) throw new Refuse(Err.Limit, "tutorial step " + step + " comes after " + (ts + 1));
                if (step == ts + 1) ApplyTutorialStep(c, (int)step);
            });
        }

        JsonObject Mission(Ctx c)
        {
            long id = c.Int("mission_id");
            return J.Find(c.U["ma"], "id", id) ?? throw new Refuse(Err.NotFound, "no order " + id);
        }

        /// <summary>What finishing a tutorial step leaves on the server, as the tutorial did it on the client (seed "tutorial").</summary>
        void ApplyTutorialStep(Ctx c, int step)
        {
            JsonObject fx = seed.Root["tutorial"][step.ToString()] as JsonObject ?? new JsonObject();
            foreach (JsonObject f in J.Objs(fx["fia"]))
            {
                JsonObject inst = (JsonObject)J.C(f);
                inst["id"] = c.A.NewId(); inst["nos"] = J.L(seed.Rules["facility_slots"]["start"]); inst["pd"] = new JsonArray();
                ((JsonArray)c.U["fia"]).Add(inst);
                c.Touch("fia");
            }
            foreach (JsonObject d in J.Objs(fx["dia"]))
            {
                JsonObject inst = (JsonObject)J.C(d);
                inst["id"] = c.A.NewId();
                ((JsonArray)c.U["dia"]).Add(inst);
                c.Touch("dia");
            }
            GrantAll(c, fx["grant"]);
            if (fx["draw"] is JsonObject draw) c.Data["draw_result"] = DrawResult(c, draw);
            c.U["ts"] = step;
            c.Touch("ts");
        }
    }
}
