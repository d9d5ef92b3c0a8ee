/*
 * Drives the game through the Game harness to test cooking and supplier orders. Kitchen builds a
 * restaurant past the tutorial, optionally patches the stored player with a JSON edit and logs in
 * again. Each test then taps map objects and clicks UI buttons, and asserts on game.user: item
 * counts, coins, gems, slots and production lists, plus which redirect popup appears. Wait
 * advances the server clock and the client frames together, so timed jobs finish on both sides.
 * Relogin restarts and reloads from the server, so assertions made after it check what was saved
 * rather than what the client holds.
 */
using System;
using System.Text.Json.Nodes;
using System.Linq;
using SolneNo.UI_Page;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    // Cooking at the salad bar (recipe 1: 2 lettuce -> 3 salads in 10 s) and ordering from the suppliers.
    public class CookingTests
    {
        /// <summary>
        /// Item ids as the user's inventory and production lists report them; recipe 1 turns
        /// Lettuce into Salad.
        /// </summary>
        const int Lettuce = 10020, Beef = 10001, Salad = 20001;

        // The restaurant past the tutorial (8 lettuce, 5 beef, 5246 coins, 250 gems), with today's news and sign-in set
        // aside. "edit" changes the stored player first, as play elsewhere would, and the game logs in again.
        static Game Kitchen(string edit = null)
        {
            Game game = new Game().SeenToday().ToMain();
            // The edit must be a JSON object; each top-level key replaces the same key on the
            // stored player. DeepClone is needed because a JsonNode that already has a parent
            // cannot be attached to another one. For example "{\"c\":10}" leaves the player with
            // 10 coins, and "{\"iia\":[]}" empties the item list so Have reports 0 lettuce.
            return edit == null ? game : game.Replay(u => { foreach (var kv in (JsonObject)JsonNode.Parse(edit)) u[kv.Key] = kv.Value.DeepClone(); });
        }

        // The app starts again and loads the player from the server.
        static Game Relogin(Game game)
        {
            // Restarting drops the client state, so the user read after ToMain is the one the
            // server returned.
            game.Restart();
            return game.ToMain();
        }

        // Simulated time passes on both clocks.
        static void Wait(Game game, int seconds)
        {
            // The server offset and the frame count move together at 30 frames per second:
            // Wait(game, 10) adds 10 s to the server clock and runs 300 frames.
            game.server.clockOffset += seconds;
            game.Frames(seconds * 30);
        }

        static int Have(Game game, int item)
        {
            ItemInstanceData i = game.user.GetItemInstanceDataByItemId(item);
            // An item the player lacks has no instance, so it counts as 0 instead of failing on
            // null.
            return i == null ? 0 : i.amount;
        }

        /// <summary>
        /// The salad bar is the first facility instance in the user's list.
        /// </summary>
        static FacilityInstanceData SaladBar(Game game) { return game.user.listFacilityInstance[0]; }
        /// <summary>
        /// Index i is the slot's position among the ProductionSlot components under the topmost
        /// SubPage.
        /// </summary>
        static ProductionSlot Slot(Game game, int i) { return game.Top<SubPage>().GetComponentsInChildren<ProductionSlot>()[i]; }

        // The courier is one of several "Unit(Clone)" on the map.
        static void TapCourier(Game game)
        {
            Transform courier = UnityEngine.Object.FindObjectOfType<SupplierUnit>().transform;
            // Tap picks among same-named objects by index, so the courier's position is found
            // among only the active "Unit(Clone)" transforms, in the same order FindObjectsOfType
            // returns them.
            game.Tap("Unit(Clone)", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Unit(Clone)" && t.gameObject.activeInHierarchy).ToList().IndexOf(courier));
        }

        [Fact]
        public void CookingUsesTheIngredientsAndTheSlotCountsDown()
        {
            using (Game game = Kitchen())
            {
                game.Tap("Facility_2(Clone)");
                Assert.NotNull(game.Top<FacilityPage>());
                game.Click("FacilityItem(Clone)");
                // Starting recipe 1 takes its 2 lettuce at once, leaving 8 - 2 = 6.
                Assert.Equal(6, Have(game, Lettuce));
                ProductionData dish = Assert.Single(SaladBar(game).listProductionData);
                Assert.Equal(Salad, dish.itemID);
                Assert.Equal(ProductionSlot.Status.Producing, Slot(game, 0).status);
                Assert.Equal("00:09", Slot(game, 0).textRemainTime.text);

                // After the restart, the lettuce count and the running dish both come back from
                // the server, so the order was stored there.
                Relogin(game);
                Assert.Equal(6, Have(game, Lettuce));
                Assert.Single(SaladBar(game).listProductionData);
                // 10 s is the recipe time, so the slot reads Completed when the page is opened
                // again.
                Wait(game, 10);
                game.Tap("Facility_2(Clone)");
                Assert.Equal(ProductionSlot.Status.Completed, Slot(game, 0).status);
                game.NoExceptions();
            }
        }

        [Fact]
        public void WithoutIngredientsTheDishCostsGems()
        {
            using (Game game = Kitchen("{\"iia\":[]}"))
            {
                game.Tap("Facility_2(Clone)");
                game.Click("FacilityItem(Clone)");
                // With no lettuce, the two missing ones are priced at 1 gem each: round(10 / 50)
                // is 0, raised to 1, times 2 lettuce gives 2.
                Assert.Equal(2, game.Top<PopupYesNo>().price);     // lettuce: max(1, round(10 / 50)) gems each
                game.Click("ButtonConfirm");
                // 250 - 2 = 248; the bought lettuce goes straight into the dish, so the lettuce
                // count stays 0.
                Assert.Equal(248, game.user.realCoin);
                Assert.Single(SaladBar(game).listProductionData);
                Assert.Equal(0, Have(game, Lettuce));
                game.NoExceptions();
            }
        }

        [Fact]
        public void DishesAreCollectedFromTheSlotAndFromTheMap()
        {
            using (Game game = Kitchen())
            {
                game.Tap("Facility_2(Clone)");
                game.Click("FacilityItem(Clone)");
                Wait(game, 10);
                // Clicking a finished slot collects it: 3 salads, one produced dish counted, and
                // the production list empty again.
                game.Click("ProductionContent");
                Assert.Equal(3, Have(game, Salad));
                Assert.Equal(1, game.user.facilityProduceCount);
                Assert.Empty(SaladBar(game).listProductionData);

                // The second dish finishes with the page closed, so it shows on the map as a
                // CollectItem; tapping it adds 3 more (6 in all) and removes it from the scene.
                game.Click("FacilityItem(Clone)");
                game.Click("ButtonBack");
                Wait(game, 10);
                game.Tap("CollectItem(Clone)");
                Assert.Equal(6, Have(game, Salad));
                Assert.Equal(2, game.user.facilityProduceCount);
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<CollectItem>());
                game.NoExceptions();
            }
        }

        [Fact]
        public void AFullInventoryRefusesTheDishes()
        {
            // The item list is replaced whole, so 8 lettuce are put back for cooking, and 58 of
            // item 20002 take up the room the 3 salads would need.
            using (Game game = Kitchen("{\"iia\":[{\"id\":10020,\"a\":8},{\"id\":20002,\"a\":58}]}"))
            {
                game.Tap("Facility_2(Clone)");
                game.Click("FacilityItem(Clone)");
                Wait(game, 10);
                game.Click("ProductionContent");
                Assert.Equal("inventory", game.Top<PopupRedirect>().redirectPage);
                game.Click("ButtonClose");
                Assert.Null(game.Top<InventoryPage>());     // only the redirect button leads to the inventory
                game.Click("ButtonBack");
                game.Tap("CollectItem(Clone)");
                Assert.Equal("inventory", game.Top<PopupRedirect>().redirectPage);
                Assert.Equal(0, Have(game, Salad));
                // Neither refusal takes the dish out of its slot, so it can still be collected
                // later.
                Assert.Single(SaladBar(game).listProductionData);
                game.NoExceptions();
            }
        }

        [Fact]
        public void AFacilitySlotIsSpedUpAndUnlockedWithGems()
        {
            using (Game game = Kitchen())
            {
                game.Tap("Facility_2(Clone)");
                game.Click("FacilityItem(Clone)");
                game.Click("ProductionContent");
                // Finishing a running slot early costs 1 gem: 250 becomes 249.
                Assert.Equal(1, game.Top<PopupYesNo>().price);
                game.Click("ButtonConfirm");
                Assert.Equal(249, game.user.realCoin);
                Assert.Equal(ProductionSlot.Status.Completed, Slot(game, 0).status);

                game.Click("UnlockContent");
                // A third slot costs 10 gems: 249 - 10 = 239, the slot count goes from 2 to 3, and
                // the new slot at index 2 starts empty.
                Assert.Equal(10, game.Top<PopupYesNo>().price);
                game.Click("ButtonConfirm");
                Assert.Equal(239, game.user.realCoin);
                Assert.Equal(3, SaladBar(game).slot);
                Assert.Equal(ProductionSlot.Status.Empty, Slot(game, 2).status);
                game.NoExceptions();
            }
        }

        [Fact]
        public void OrderingFromEachSupplierPaysCoins()
        {
            using (Game game = Kitchen())
            {
                game.Tap("Supplier(Clone)");
                // The supplier page opens on the meat tab; ButtonNonMeat and ButtonOther switch
                // tabs, and each click orders the first item on the shown tab.
                game.Click("SupplierItem(Clone)");          // beef, 50 coins
                game.Click("ButtonNonMeat");
                game.Click("SupplierItem(Clone)");          // lettuce, 20
                game.Click("ButtonOther");
                game.Click("SupplierItem(Clone)");          // sugar, 15
                Relogin(game);
                // The three orders cost 50 + 20 + 15 = 85 coins, which must still be deducted
                // after a reload.
                Assert.Equal(5246 - 85, game.user.coin);
                // The suppliers are listed meat, non-meat, other, and each order sits under key 1
                // of its supplier's slots.
                Assert.Equal(new[] { Beef, Lettuce, 10040 }, game.user.listSupplierInstance.Select(s => s.dictProductionData[1].itemID));
                game.NoExceptions();
            }
        }

        [Fact]
        public void TooFewCoinsForAnOrderRedirectsToThePayments()
        {
            using (Game game = Kitchen("{\"c\":10}"))
            {
                game.Tap("Supplier(Clone)");
                game.Click("SupplierItem(Clone)");
                Assert.Equal("payment_coin", game.Top<PopupRedirect>().redirectPage);
                Assert.Empty(game.user.GetSupplierInstanceDataByIndex(1).dictProductionData);
                Assert.Equal(10, game.user.coin);
                game.NoExceptions();
            }
        }

        [Fact]
        public void DeliveriesAreCollectedFromTheSlotAndFromTheCourier()
        {
            using (Game game = Kitchen())
            {
                game.Tap("Supplier(Clone)");
                game.Click("SupplierItem(Clone)");          // beef, 20 s
                game.Click("ButtonNonMeat");
                game.Click("SupplierItem(Clone)");          // lettuce, 10 s
                Wait(game, 10);
                game.Click("ProductionContent");
                // Lettuce arrives after 10 s: the 8 the kitchen starts with plus 10 delivered
                // makes 18, and supplier 2's slots are emptied.
                Assert.Equal(18, Have(game, Lettuce));
                Assert.Empty(game.user.GetSupplierInstanceDataByIndex(2).dictProductionData);

                game.Click("ButtonBack");
                // Beef takes 20 s, so 10 s more finishes it while the page is closed, and it is
                // collected from the courier: 5 + 5 = 10 beef.
                Wait(game, 10);
                TapCourier(game);
                Relogin(game);
                Assert.Equal(18, Have(game, Lettuce));
                Assert.Equal(10, Have(game, Beef));
                Assert.All(game.user.listSupplierInstance, s => Assert.Empty(s.dictProductionData));
                game.NoExceptions();
            }
        }

        [Fact]
        public void AFullFridgeRefusesTheDelivery()
        {
            // The list is replaced, so there is no beef, and 58 lettuce fill the fridge enough
            // that 5 beef are refused.
            using (Game game = Kitchen("{\"iia\":[{\"id\":10020,\"a\":58}]}"))
            {
                game.Tap("Supplier(Clone)");
                game.Click("SupplierItem(Clone)");          // 5 beef
                Wait(game, 20);
                game.Click("ProductionContent");
                Assert.Equal("fridge", game.Top<PopupRedirect>().redirectPage);
                game.Click("ButtonClose");
                game.Click("ButtonBack");
                TapCourier(game);
                Assert.Equal("fridge", game.Top<PopupRedirect>().redirectPage);
                Assert.Equal(0, Have(game, Beef));
                // Both refusals leave the beef order in supplier 1's slot.
                Assert.Single(game.user.GetSupplierInstanceDataByIndex(1).dictProductionData);
                game.NoExceptions();
            }
        }

        [Fact]
        public void ASupplierSlotIsSpedUpAndUnlockedWithGems()
        {
            using (Game game = Kitchen())
            {
                game.Tap("Supplier(Clone)");
                game.Click("SupplierItem(Clone)");
                game.Click("ProductionContent");
                Assert.Equal(1, game.Top<PopupYesNo>().price);
                game.Click("ButtonConfirm");
                Assert.Equal(249, game.user.realCoin);
                Assert.Equal(ProductionSlot.Status.Completed, Slot(game, 0).status);

                game.Click("UnlockContent");
                game.Click("ButtonConfirm");
                Assert.Equal(239, game.user.realCoin);
                Assert.Equal(3, game.user.GetSupplierInstanceDataByIndex(1).slot);
                Assert.Equal(ProductionSlot.Status.Empty, Slot(game, 2).status);
                game.NoExceptions();
            }
        }

        [Fact]
        public void TooFewGemsForASlotRedirectsToThePayments()
        {
            // 5 gems are fewer than the 10 a slot costs, so both unlocks stop at the payment
            // redirect.
            using (Game game = Kitchen("{\"rc\":5}"))
            {
                game.Tap("Facility_2(Clone)");
                game.Click("UnlockContent");
                game.Click("ButtonConfirm");
                Assert.Equal("payment_gem", game.Top<PopupRedirect>().redirectPage);
                game.Click("ButtonClose");
                game.Click("ButtonBack");
                game.Tap("Supplier(Clone)");
                game.Click("UnlockContent");
                game.Click("ButtonConfirm");
                Assert.Equal("payment_gem", game.Top<PopupRedirect>().redirectPage);
                // Neither refusal adds a slot or takes gems: both stay at 2 slots and the player
                // keeps 5 gems.
                Assert.Equal(2, SaladBar(game).slot);
                Assert.Equal(2, game.user.GetSupplierInstanceDataByIndex(1).slot);
                Assert.Equal(5, game.user.realCoin);
                game.NoExceptions();
            }
        }
    }
}
