/*
 * Plays the car mission, the fridge and inventory expansions and the market stalls through the UI,
 * then checks the user data behind them. Each test starts from Open, optionally with an edit that
 * puts items or fields on the server's user record. Give adds items to that record, and Have, Slot
 * and Shown read back stock, stall data and the stall as drawn. Partway through a test, ChangeUser
 * followed by Restart and ToMain reloads changes made on the server, such as a sale.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using SolneNo.UI_Page;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    // The car mission, the fridge and inventory expansions, the market.
    public class StorageMarketTests
    {
        // A player who ticked "not today" on the news and the sign-in before (the restaurant opens bare); with "edit",
        // what the test skips of the player's play is put on the server, and the app starts again.
        static Game Open(Action<JsonObject> edit = null)
        {
            // Main is reached once first, so there is an account to edit.
            Game game = new Game().SeenToday().ToMain();
            return edit == null ? game : game.Replay(edit);
        }

        static void Give(JsonObject u, int id, int n)
        {
            // iia is the user's item list, where each row has an id and an amount a.
            JsonArray iia = (JsonArray)u["iia"];
            // Numbers are read from the JSON as long; an id with no row gives null.
            JsonNode row = iia.FirstOrDefault(r => (long)r["id"] == id);
            // Adds to an existing stack or appends a new row, so Give(u, 30002, 2) on a user
            // without that item adds {id: 30002, a: 2}.
            if (row != null) row["a"] = (long)row["a"] + n; else iia.Add(new JsonObject { ["id"] = id, ["a"] = n });
        }

        /// <summary>
        /// 0 when the player has no row for the item.
        /// </summary>
        static int Have(Game game, int id) { ItemInstanceData i = game.user.GetItemInstanceDataByItemId(id); return i == null ? 0 : i.amount; }
        /// <summary>
        /// null when no slot has that index, as for a stall that is still locked.
        /// </summary>
        static MarketSlotData Slot(Game game, int i) { return game.user.listMarketSlot.Find(m => m.index == i); }
        /// <summary>
        /// The stall as drawn: the TransactionItem whose GameObject is named after its index; First
        /// throws if none is shown.
        /// </summary>
        static MarketSlotData Shown(int i) { return UnityEngine.Object.FindObjectsOfType<TransactionItem>().First(t => t.name == i.ToString()).marketSlotData; }

        [Fact]
        public void TheCarStaysLockedBelowLevel8ThenTakesItemAndStarOrdersAndTheFinalClaim()
        {
            using (Game game = Open())
            {
                // Below level 8 the tap starts no mission and opens no page.
                game.Tap("CarMission(Clone)");
                Assert.Null(game.user.carMissionData);
                Assert.Null(game.Top<CarMissionPage>());

                // Level 8, etnl 1200, and two each of items 20001 and 20004, which the item orders
                // use.
                game.server.ChangeUser(game.user.id, u => { u["l"] = 8; u["etnl"] = 1200; Give(u, 20001, 2); Give(u, 20004, 2); });
                game.Restart();
                game.ToMain();
                game.Tap("CarMission(Clone)");
                game.TapThrough();
                Assert.NotNull(game.Top<CarMissionPage>());
                int coin = game.user.coin, gems = game.user.realCoin;
                // The first order is filled from stock; orders 2 and 3 are then picked by their
                // names.
                game.Click("ButtonOrder");
                game.Click("2");
                game.Click("ButtonOrder");
                // Order 2 used up both of item 20004.
                Assert.Equal(0, Have(game, 20004));
                game.Click("3");
                game.Click("ButtonOrder");
                // Order 3 is filled by picking an item in the chooser and confirming.
                game.Click("iconBaseGO(Clone)");
                game.Click("ButtonConfirm");
                Assert.Equal(3, game.user.carMissionData.completedCount);
                // Each order pays its own coins: 50 + 80 + 100 = 230.
                Assert.Equal(coin + 50 + 80 + 100, game.user.coin);
                game.Click("ButtonFinalClaim");
                Assert.True(game.user.carMissionData.isRewarded);
                // The final claim adds 500 coins and 10 gems, so coins stand at 230 + 500 over the
                // start.
                Assert.Equal(coin + 230 + 500, game.user.coin);
                Assert.Equal(gems + 10, game.user.realCoin);
                game.NoExceptions();
            }
        }

        [Fact]
        public void TheFridgeExpandsWithMaterialsAndCoinsThenWithGemsForWhatIsMissing()
        {
            using (Game game = Open(u => Give(u, 30002, 2)))
            {
                game.Tap("Fridge(Clone)");
                game.Click("ButtonNonMeat");
                int coin = game.user.coin, gems = game.user.realCoin;
                // Size starts at 60, as the gem test shows; the first expansion takes both 30002
                // and 500 coins and goes to 80.
                game.Click("ButtonExpansion");
                Assert.Equal(80, game.user.fridgeInfo.size);
                Assert.Equal(coin - 500, game.user.coin);
                Assert.Equal(0, Have(game, 30002));

                game.Click("ButtonExpansion");
                // With no 30002 left, the missing material is priced in gems: 40.
                Assert.Equal(40, game.Top<PopupYesNo>().price);
                game.Click("ButtonConfirm");
                Assert.Equal(100, game.user.fridgeInfo.size);
                Assert.Equal(gems - 40, game.user.realCoin);
                // The second expansion also costs 1000 coins, so 500 + 1000 = 1500 in all, and the
                // size reaches 100.
                Assert.Equal(coin - 1500, game.user.coin);
                game.NoExceptions();
            }
        }

        [Fact]
        public void TheInventoryExpandsWithMaterialsAndCoins()
        {
            using (Game game = Open(u => Give(u, 30001, 1)))
            {
                game.Tap("Inventory(Clone)");
                int coin = game.user.coin;
                // One 30001 and 500 coins take the inventory to 80.
                game.Click("ButtonExpansion");
                Assert.Equal(80, game.user.inventoryInfo.size);
                Assert.Equal(coin - 500, game.user.coin);
                Assert.Equal(0, Have(game, 30001));
                game.NoExceptions();
            }
        }

        [Fact]
        public void TooFewGemsOfferTheShopInsteadOfExpandingOrUnlockingAStall()
        {
            // 5 gems, fewer than the 10 that the stall test shows a stall unlock costs.
            using (Game game = Open(u => u["rc"] = 5))
            {
                game.Tap("Fridge(Clone)");
                game.Click("ButtonExpansion");
                game.Click("ButtonConfirm");
                // Too few gems open the redirect, and the fridge stays at 60.
                Assert.NotNull(game.Top<PopupRedirect>());
                Assert.Equal(60, game.user.fridgeInfo.size);
                game.Click("ButtonCancel");
                game.Click("ButtonBack");

                game.Click("ButtonTransaction");
                game.TapThrough();
                // Stall 3 is locked: the press offers the shop, creates no slot and takes no gems.
                game.Click("3");
                Assert.NotNull(game.Top<PopupRedirect>());
                Assert.Null(Slot(game, 3));
                Assert.Equal(5, game.user.realCoin);
                game.NoExceptions();
            }
        }

        [Fact]
        public void OwnStallPutsAnItemOnSaleUnlocksASlotAndCollectsTheMoneyOfASale()
        {
            using (Game game = Open())
            {
                game.Click("ButtonTransaction");
                game.TapThrough();
                game.Click("1");
                // Item1 in the fridge list is the item put on sale.
                game.Click("fridgeItemGo(Clone)/Item1");
                ItemInstanceData item = game.Top<PopupTransactionSetItem>().itemInstance;
                // Unit price is base × 11 / 10 with integer division, so base 45 gives 495 / 10 =
                // 49; the test expects two units at that price after one item plus and one price
                // plus.
                int had = item.amount, price = item.item.price * 11 / 10, gems = game.user.realCoin;
                game.Click("ButtonItemPlus");
                game.Click("ButtonPricePlus");
                game.Click("ButtonSetItem");
                Assert.Equal(MarketSlotData.SlotStatus.kOnSale, Slot(game, 1).status);
                Assert.Equal(2 * price, Slot(game, 1).price);
                Assert.Equal(had - 2, Have(game, item.id));
                // The data and the drawn stall must both show the slot on sale.
                Assert.Equal(MarketSlotData.SlotStatus.kOnSale, Shown(1).status);

                // A purchase offered at another stall and cancelled leaves the unlock an unlock.
                game.Click("ButtonGlobal");
                game.Click("friendItemGo(Clone)");
                game.Click("1");
                // Cancelling the purchase at the other stall must not carry over to the unlock
                // that follows.
                game.Click("ButtonCancel");
                game.Click("ButtonMyStore");
                game.Click("3");
                // Unlocking stall 3 costs 10 gems and leaves it empty.
                game.Click("ButtonConfirm");
                Assert.Equal(MarketSlotData.SlotStatus.kEmpty, Slot(game, 3).status);
                Assert.Equal(gems - 10, game.user.realCoin);
                game.NoExceptions();

                // Someone bought it meanwhile.
                game.server.ChangeUser(game.user.id, u => u["msa"][0]["s"] = "sold_out");
                game.Restart();
                game.ToMain();
                int coin = game.user.coin;
                game.Click("ButtonTransaction");
                // Pressing a sold stall collects its price, 2 × price, and empties it.
                game.Click("1");
                Assert.Equal(coin + 2 * price, game.user.coin);
                Assert.Equal(MarketSlotData.SlotStatus.kEmpty, Shown(1).status);
                game.NoExceptions();
            }
        }

        [Fact]
        public void AnItemSoldMeanwhileShowsAlreadySoldAndTheStallAgain()
        {
            using (Game game = Open())
            {
                game.Click("ButtonTransaction");
                game.TapThrough();
                game.Click("ButtonGlobal");
                game.Click("friendItemGo(Clone)");
                Assert.Equal(MarketSlotData.SlotStatus.kOnSale, Shown(1).status);
                int coin = game.user.coin;
                // The change goes to user 2's record while the page still shows that slot on sale.
                game.server.ChangeUser(2, u => u["msa"][0]["s"] = "sold_out");
                game.Click("1");
                game.Click("ButtonConfirm");
                // Confirming now fails: the already_sold popup opens and no coins move.
                Assert.Equal("already_sold", game.Top<ConfirmMessagePopupPage>().name);
                game.Click("ButtonConfirm");
                // Closing the popup redraws the stall as sold out.
                Assert.Equal(MarketSlotData.SlotStatus.kSoldOut, Shown(1).status);
                Assert.Equal(coin, game.user.coin);
                game.NoExceptions();
            }
        }

        [Fact]
        public void OverAFriendsRestaurantTheMarketBuysCollectsAndSells()
        {
            // The edit fills the player's second stall record (index 2) with a sold_out sale of 2
            // of item 10001 at 40.
            using (Game game = Open(u => u["msa"][1] = new JsonObject { ["id"] = 2, ["i"] = 2, ["s"] = "sold_out", ["ii"] = 10001, ["a"] = 2, ["p"] = 40 }))
            {
                game.Click("ButtonFriends");
                game.TapThrough();
                // The first friend row opens a friend's restaurant, and the market is then opened
                // over it.
                game.Click("FriendItem(Clone)");
                game.Frames(200);
                Assert.Equal("FriendMain", game.scene);
                game.Click("ButtonTransaction");
                int coin = game.user.coin, lettuce = Have(game, 10020);
                game.Click("1");
                game.Click("ButtonConfirm");
                // Buying the friend's slot 1 costs 50 coins and gives 5 of item 10020.
                Assert.Equal(coin - 50, game.user.coin);
                Assert.Equal(lettuce + 5, Have(game, 10020));
                Assert.Equal(MarketSlotData.SlotStatus.kSoldOut, Shown(1).status);

                game.Click("ButtonMyStore");
                game.Click("2");
                // The player's own sold slot 2 pays its 40 coins.
                Assert.Equal(coin - 50 + 40, game.user.coin);
                game.Click("1");
                game.Click("fridgeItemGo(Clone)/Item1");
                game.Click("ButtonItemPlus");
                // Selling still works while the friend's restaurant is behind the page.
                game.Click("ButtonSetItem");
                Assert.Equal(MarketSlotData.SlotStatus.kOnSale, Slot(game, 1).status);
                game.Click("ButtonBack");
                game.Click("ButtonHome");
                // Back and Home return to the player's own Main scene.
                game.Frames(200);
                Assert.Equal("Main", game.scene);
                game.NoExceptions();
            }
        }
    }
}
