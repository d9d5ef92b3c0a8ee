using System;
using System.Linq;
using IsoTools.Physics;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    // Customers, the orders board, the mission visitor, staff candidates, the staff page and staff drops.
    public class CustomerStaffTests
    {
        // In the restaurant, with today's news and daily login already seen.
        static Game Open()
        {
            return new Game().SeenToday().ToMain();
        }

        // Simulated seconds pass in the restaurant; the server's clock then catches up with the restaurant's.
        static void Wait(Game game, int seconds)
        {
            game.Frames(seconds * 30);
            double behind = Singleton<GameDataManager>.Instance.serverTime - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - game.server.clockOffset;
            if (behind > 0) game.server.clockOffset += behind;
        }

        static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

        // Every unit is a "Unit(Clone)": the tap picks this one among them.
        static void Tap(Game game, Component unit)
        {
            game.Tap(unit.name, All<Transform>().Where(t => t.name == unit.name && t.gameObject.activeInHierarchy).ToList().IndexOf(unit.transform));
        }

        static void ClickCard(Game game, MissionItem card, string button)
        {
            game.Click(button, game.Top<MissionPage>().GetComponentsInChildren<MissionItem>().ToList().IndexOf(card));
        }

        // A unit with a tip, a drop or a question carries its collider (GetComponent would add one to a placeholder).
        static bool Tappable(Component unit) { return unit.GetComponents<IsoBoxCollider>().Length > 0; }

        static int Held(Game game, int itemId) { ItemInstanceData i = game.user.GetItemInstanceDataByItemId(itemId); return i == null ? 0 : i.amount; }

        static string Head(Component unit) { return unit.transform.Find("Body/Head").GetComponent<SkeletonAnimation>().skeletonDataAsset.name; }

        // Customers take the free chair and are served a dish by the staff on duty; a tap on a tipping customer
        // collects its gem, coin or exp tip, and the server's answer (next gem time, new reward code) comes back.
        [Fact]
        public void CustomersAreServedAndTheirTipsCollected()
        {
            using (Game game = Open())
            {
                TableAndChairs table = game.Top<TableAndChairs>();
                bool served = false, gem = false, tip = false;
                for (int s = 0; s < 600 && !(gem && tip); s++)
                {
                    Wait(game, 1);
                    served |= table.recipeDic.Values.Any(r => r.sprite != null);
                    Customer tipper = All<Customer>().FirstOrDefault(Tappable);
                    if (tipper == null) continue;
                    int gems = game.user.realCoin, due = game.user.genRealCoinTime, coinExp = game.user.coin + game.user.exp;
                    string code = game.user.genRewardCode;
                    Tap(game, tipper);
                    if (game.user.realCoin > gems)
                    {
                        Assert.Equal(gems + game.user.genRealCoinAmount, game.user.realCoin);
                        Assert.True(game.user.genRealCoinTime > due);
                        gem = true;
                    }
                    else
                    {
                        Assert.True(game.user.coin + game.user.exp > coinExp);
                        Assert.NotEqual(code, game.user.genRewardCode);
                        tip = true;
                    }
                }
                Assert.True(served && gem && tip);
                game.NoExceptions();
            }
        }

        // An order paid with gems for the missing dishes, one cancelled, and orders served from stock until the
        // level reached opens the level-up popup.
        [Fact]
        public void OrdersArePaidWithGemsCancelledAndServedFromStock()
        {
            using (Game game = Open())
            {
                Func<bool, MissionItem> card = stock => game.Top<MissionPage>().GetComponentsInChildren<MissionItem>()
                    .FirstOrDefault(c => c.canServe == stock && c.missionData.startAt <= Singleton<GameDataManager>.Instance.serverTime);
                game.Click("ButtonMission");

                MissionItem order = card(false);
                int id = order.missionData.id, gems = game.user.realCoin, coin = game.user.coin;
                ClickCard(game, order, "ButtonServe");
                int price = game.Top<PopupYesNo>().price;
                game.Click("ButtonConfirm");
                Assert.Equal(gems - price, game.user.realCoin);
                Assert.True(game.user.coin > coin);
                Assert.DoesNotContain(game.user.listMission, m => m.id == id);

                order = card(false) ?? card(true);
                id = order.missionData.id;
                coin = game.user.coin;
                ClickCard(game, order, "ButtonCancel");
                Assert.DoesNotContain(game.user.listMission, m => m.id == id);
                Assert.Equal(coin, game.user.coin);
                Assert.Equal(3, game.user.listMission.Count);

                bool fromStock = false;
                for (int i = 0; i < 5 && game.Top<PopupLevelUp>() == null; i++)
                {
                    if (card(true) == null && card(false) == null) Wait(game, 31);
                    order = card(true) ?? card(false);
                    id = order.missionData.id;
                    var need = order.missionData.missionItemsDic.First();
                    int held = Held(game, need.Key);
                    bool stock = order.canServe;
                    ClickCard(game, order, "ButtonServe");
                    if (!stock) game.Click("ButtonConfirm");
                    Assert.DoesNotContain(game.user.listMission, m => m.id == id);
                    if (stock) Assert.Equal(held - need.Value, Held(game, need.Key));
                    fromStock |= stock;
                }
                Assert.True(fromStock);
                Assert.NotNull(game.Top<PopupLevelUp>());
                Assert.Equal(3, game.user.level);
                game.NoExceptions();
            }
        }

        // The visitor walks in when due; agreed with the dishes in stock, then (none left) with gems, then turned
        // away; each time the next visit is set and the visitor walks off.
        [Fact]
        public void TheMissionVisitorIsServedFromStockWithGemsOrSentAway()
        {
            using (Game game = Open())
            {
                foreach (string way in new[] { "stock", "gems", "cancel" })
                {
                    int due = game.user.npcMissionData.startAt, coin = game.user.coin, gems = game.user.realCoin, reward = game.user.npcMissionData.rewardCoin;
                    Wait(game, due - (int)Singleton<GameDataManager>.Instance.serverTime + 5);
                    NPCMissionUnit visitor = All<NPCMissionUnit>().Single();
                    for (int s = 0; s < 30 && visitor.mainIsoObj.position.x < 0; s++) Wait(game, 1); // in, past the queue outside
                    Tap(game, visitor);
                    Assert.NotNull(game.Top<PopupNPCMission>());
                    game.Click(way == "cancel" ? "ButtonCancel" : "ButtonAgree");
                    int price = 0;
                    if (way == "gems") { price = game.Top<PopupYesNo>().price; game.Click("ButtonConfirm"); }
                    if (way == "stock") Assert.Equal(0, Held(game, 20002));
                    Assert.Equal(gems - price, game.user.realCoin);
                    Assert.Equal(way == "cancel" ? coin : coin + reward, game.user.coin);
                    Assert.True(game.user.npcMissionData.startAt > due);
                    Assert.Null(game.Top<PopupNPCMission>());
                    Assert.True(visitor.isLeaving);
                }
                game.NoExceptions();
            }
        }

        // The first candidate costs more coins than the player has: Hire opens the redirect and Refuse (confirmed)
        // sends them off; the next one is hired for their gems and joins the staff.
        [Fact]
        public void ACandidateTooDearIsRefusedAndTheNextHired()
        {
            using (Game game = Open())
            {
                int due = game.user.genStaffTime, coin = game.user.coin;
                Wait(game, due - (int)Singleton<GameDataManager>.Instance.serverTime + 5);
                RandomStaff candidate = All<RandomStaff>().Single();
                Tap(game, candidate);
                game.Click("ButtonHire");
                Assert.NotNull(game.Top<PopupRedirect>());
                game.Click("ButtonClose");
                Assert.Equal(due, game.user.genStaffTime);
                game.Click("ButtonRefuse");
                game.Click("ButtonConfirm");
                Assert.Null(game.Top<PopupHireStaff>());
                Assert.True(game.user.genStaffTime > due);
                Assert.Equal(coin, game.user.coin);

                int staff = game.user.listStaffInstance.Count, gems = game.user.realCoin, next = game.user.genStaffId;
                Wait(game, game.user.genStaffTime - (int)Singleton<GameDataManager>.Instance.serverTime + 5);
                Tap(game, All<RandomStaff>().Single());
                Assert.Equal(next, game.Top<PopupHireStaff>().staffData.id);
                game.Click("ButtonHire");
                Assert.Equal(gems - game.user.listStaffInstance.Last().staff.priceAmount, game.user.realCoin);
                Assert.Equal(staff + 1, game.user.listStaffInstance.Count);
                Assert.Null(game.Top<PopupHireStaff>());
                game.NoExceptions();
            }
        }

        // The second staff member goes on duty and walks onto the map; the first changes clothes, goes off duty
        // and is fired for their sell price; the map then shows only the second.
        [Fact]
        public void StaffGoOnAndOffDutyChangeClothesAndAreFired()
        {
            using (Game game = Open())
            {
                StaffInstanceData first = game.user.listStaffInstance[0], second = game.user.listStaffInstance[1];
                game.Click("ButtonStaff");
                Assert.DoesNotContain("-", game.Top<StaffPage>().textPercent.text);   // the first's unlocked skills are within her exp
                game.Click("StaffItem(Clone)", 1);
                game.Click("ButtonOnDuty");
                Assert.Equal(2, game.user.GetStaffSlotId(second));
                Assert.Equal("2/2", game.Top<StaffPage>().textStaffActiveCount.text);
                game.Click("ButtonBack");
                Assert.Equal(2, All<Staff>().Length);

                game.Click("ButtonStaff");
                game.Click("ButtonChangeCloth");
                game.host.Swipe("autoScrollRect", -150);
                game.Click("ButtonConfirm");
                Assert.Null(game.Top<ClothPage>());
                Assert.Equal(game.user.listUnlockCloth[1], game.user.GetStaffInstanceById(first.id).equippedClothId);

                game.Click("ButtonOffDuty");
                Assert.Equal(-1, game.user.GetStaffSlotId(first));
                int coin = game.user.coin;
                game.Click("ButtonFire");
                game.Click("ButtonConfirm");
                Assert.Equal(coin + first.staff.sellPrice, game.user.coin);
                Assert.Null(game.user.GetStaffInstanceById(first.id));
                game.Click("ButtonBack");
                Assert.Equal("NPCHead" + second.staffId.ToString("000") + "_SkeletonData", Head(All<Staff>().Single()));
                game.NoExceptions();
            }
        }

        // When the drop of the staff on duty is due, a tap collects it into the inventory, the bar counts it once, and the next drop is set.
        [Fact]
        public void AStaffDropIsCollectedIntoTheInventory()
        {
            using (Game game = Open())
            {
                StaffInstanceData staff = game.user.listStaffInstance[0];
                var drop = staff.dropItemDic.First();
                int itemId = Singleton<GameDataManager>.Instance.GetStaffSkillDataById(staff.staff.skillDic[drop.Key]).value1;
                int held = Held(game, itemId);
                Wait(game, drop.Value - (int)Singleton<GameDataManager>.Instance.serverTime + 5);
                Staff unit = All<Staff>().Single();
                Assert.True(Tappable(unit));
                Tap(game, unit);
                Assert.Equal(held + 1, Held(game, itemId));
                game.Frames(60);
                Assert.Equal(game.user.GetItemInstanceTotalCount(ItemData.StorageType.kInventory).ToString(), game.Top<MainScene>().rcInventoryCount.GetComponent<UnityEngine.UI.Text>().text);
                Assert.True(game.user.GetStaffInstanceById(staff.id).dropItemDic[drop.Key] > drop.Value);
                game.NoExceptions();
            }
        }
    }
}
