// Stand-in for the game's server: the staff/* endpoints and payment/verify-receipt (grants only receipts the billing stand-in signed).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed partial class Game
    {
        void RegisterStaff()
        {
            On("staff/set-active", c =>
            {
                long slotId = c.Int("slot_id");
                if (slotId != 1 && slotId != 2) throw new Refuse(Err.Limit, "slot_id must be 1 or 2");
                JsonArray saa = (JsonArray)c.U["saa"];
                foreach (JsonObject s in J.Objs(saa).Where(s => J.L(s["slot_id"]) == slotId).ToList()) saa.Remove(s);
                if (c.Has("staff_instance_id"))
                {
                    JsonObject staff = StaffInstance(c);
                    foreach (JsonObject s in J.Objs(saa).Where(s => J.L(s["staff_instance_id"]) == J.L(staff["id"])).ToList()) saa.Remove(s);
                    saa.Add(new JsonObject { ["slot_id"] = slotId, ["staff_instance_id"] = J.L(staff["id"]) });
                }
                c.Touch("saa");
            });
            On("staff/set-cloth", c =>
            {
                JsonObject staff = StaffInstance(c);
                long cloth = c.Int("cloth_id");
                if (!J.A(c.U["uca"]).Any(n => J.L(n) == cloth)) throw new Refuse(Err.NotFound, "cloth " + cloth + " not unlocked");
                staff["ci"] = cloth;
                c.Touch("sia");
            });
            On("staff/sell", c =>
            {
                JsonObject staff = StaffInstance(c);
                AddCurrency(c, 1, J.L(seed.Staff(J.L(staff["si"]))["spc"]));
                ((JsonArray)c.U["sia"]).Remove(staff);
                JsonArray saa = (JsonArray)c.U["saa"];
                foreach (JsonObject s in J.Objs(saa).Where(s => J.L(s["staff_instance_id"]) == J.L(staff["id"])).ToList()) saa.Remove(s);
                c.Touch("saa");
            });
            On("staff/collect", c =>
            {
                JsonObject staff = StaffInstance(c);
                long index = c.Int("index");
                JsonObject drop = staff["d"]?[index.ToString()] as JsonObject ?? throw new Refuse(Err.NotFound, "no drop skill " + index);
                if (!c.Due(J.L(drop["ft"]))) throw new Refuse(Err.NotReady, "nothing to collect yet");
                JsonObject skill = seed.Skill(J.L(seed.Staff(J.L(staff["si"]))["s" + index + "i"]));
                long v1 = J.L(skill["v1"]), v2 = J.L(skill["v2"]);
                switch (J.S(skill["t"]))
                {
                    case "drop-item":
                    case "drop-item-long": NeedRoom(c, v1, 1); AddItem(c, v1, 1); break;
                    case "random-coin": AddCurrency(c, 1, rng.Next((int)v1, (int)Math.Max(v1, v2) + 1)); break;
                    case "random-exp": AddExp(c, rng.Next((int)v1, (int)Math.Max(v1, v2) + 1)); break;
                }
                drop["ft"] = c.T + J.L(skill["v3"]);
                c.Touch("sia");
            });
            On("payment/verify-receipt", VerifyReceipt);
        }

        JsonObject StaffInstance(Ctx c)
        {
            long id = c.Int("staff_instance_id");
            return J.Find(c.U["sia"], "id", id) ?? throw new Refuse(Err.NotFound, "no staff instance " + id);
        }

        /// <summary>
        /// A receipt is {"product_id", "transaction_id", "signature"} where the signature is the lowercase hex
        /// HMAC-SHA256 of product_id + "|" + transaction_id under BILLING_SECRET; each transaction is granted once.
        /// </summary>
        void VerifyReceipt(Ctx c)
        {
            JsonObject receipt;
            try { receipt = JsonNode.Parse(c.Str("receipt")) as JsonObject; }
            catch (System.Text.Json.JsonException) { receipt = null; }
            if (receipt != null && receipt["Payload"] is JsonValue payload && receipt["product_id"] == null)
                try { receipt = JsonNode.Parse(J.S(payload)) as JsonObject; } catch (System.Text.Json.JsonException) { receipt = null; }
            if (receipt == null) throw new Refuse(Err.Receipt, "the receipt is not JSON");
            string product = J.S(receipt["product_id"]), transaction = J.S(receipt["transaction_id"]), signature = J.S(receipt["signature"]);
            if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(transaction) || string.IsNullOrEmpty(signature))
                throw new Refuse(Err.Receipt, "the receipt lacks product_id, transaction_id or signature");
            if (c.Has("product_id") && c.P["product_id"] != "" && c.P["product_id"] != product) throw new Refuse(Err.Receipt, "the receipt is for another product");
            string secret = Environment.GetEnvironmentVariable("BILLING_SECRET");
            if (string.IsNullOrEmpty(secret)) secret = "billing-stand-in-secret";
            byte[] expected = HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(product + "|" + transaction));
            byte[] given = Encoding.ASCII.GetBytes(signature);
            byte[] want = Encoding.ASCII.GetBytes(Convert.ToHexString(expected).ToLowerInvariant());
            if (!CryptographicOperations.FixedTimeEquals(given, want)) throw new Refuse(Err.Receipt, "the receipt's signature does not match");
            JsonObject item = seed.Payment(product) ?? throw new Refuse(Err.Receipt, "no product " + product);
            if (usedTransactions.Contains(transaction)) throw new Refuse(Err.Claimed, "transaction already granted");
            foreach (JsonObject content in J.Objs(item["it"])) Grant(c, RewardType(content["t"]), J.L(content["ii"]), J.L(content["a"]));
            usedTransactions.Add(transaction);
            c.Data["product_id"] = product;
            c.Data["transaction_id"] = transaction;
        }
    }
}
