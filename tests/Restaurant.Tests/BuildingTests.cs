/*
 * Drives the restaurant app through the Game helper to cover edit mode, buying from the furniture
 * page, room wallpaper, floors, banners and carpets, and expanding the room. Each test checks the
 * live scene objects and the user data, then often restarts and checks the layout again, so what
 * passes there came back from the server rather than from memory. The helpers click, drag and find
 * objects by name, then run frames so the scene updates before the next assertion. Every test ends
 * with NoExceptions, so an error logged anywhere fails it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    /// <summary>Building the restaurant: edit mode, buying furniture and decorations, room looks, expanding.</summary>
    public class BuildingTests
    {
        // A player who ticked "not today" on the news and the daily login, so the restaurant opens with no page on top.
        static Game Start()
        {
            // SeenToday only writes PlayerPrefs, so it has to run before ToMain brings up Main.
            return new Game().SeenToday().ToMain();
        }

        /// <summary>
        /// dx and dy are offsets in map cells from where the object stands, not target cells. The
        /// purchase test works them out from mainObjPosX and mainObjPosY.
        /// </summary>
        static void Drag(Game game, string name, float dx, float dy)
        {
            // The "dragged" prefix fails the test when the host found nothing to drag. Frames then
            // lets the move settle before the next click.
            Assert.StartsWith("dragged", game.host.Drag(name, dx, dy));
            game.Frames();
        }

        // Presses the FurniturePage row showing this data, as the player finds it in the list.
        static void ClickRow(Game game, Func<BaseData, bool> which)
        {
            // Every row is a "FurnitureItem(Clone)", so the host is given an index. That index
            // comes from this array, and the two orders have to agree.
            FurnitureItem[] rows = game.Top<FurniturePage>().GetComponentsInChildren<FurnitureItem>();
            int index = Array.FindIndex(rows, r => which(r.data));
            // Fails here when the wanted data has no row in the open list or tab.
            Assert.True(index >= 0);
            // The exact handler string shows the click reached the row's button, and was not
            // stopped by a hidden or disabled control.
            Assert.Equal("FurnitureItem.OnButtonClicked(FurnitureItem(Clone))", game.host.Click("FurnitureItem(Clone)", index));
            game.Frames();
        }

        static T One<T>() where T : IsoGameObject
        {
            // FindObjectsOfType also returns subclasses, so the exact-type filter keeps only T
            // itself. Single fails on zero matches and on more than one.
            return UnityEngine.Object.FindObjectsOfType<T>().Single(d => d.GetType() == typeof(T));
        }

        // Move and turn the fridge, store the table, take the inventory up and put it back; the next login shows it so.
        [Fact]
        public void EditModeMovesRotatesAndStoresAndTheServerKeepsTheLayout()
        {
            using (Game game = Start())
            {
                game.Click("ButtonEditMode");
                // One cell left. After the restart the fridge is expected at posX 7.
                Drag(game, "Fridge(Clone)", -1, 0);
                game.Click("Rotate");
                game.Click("Drop");
                // A drag of zero cells only selects the table, so Store acts on it without moving
                // it.
                Drag(game, "TableChair_20003(Clone)", 0, 0);
                game.Click("Store");
                Drag(game, "Inventory(Clone)", 0, -1);
                // Cancel follows a one-cell drag. The position checked next is checked again after
                // the restart, so what Cancel leaves is what the server keeps.
                game.Click("Cancel");
                Assert.Equal(new[] { 8, 1 }, new[] { One<InventoryDecoration>().mainObjPosX, One<InventoryDecoration>().mainObjPosY });
                game.Click("ButtonEndEditMode");
                Assert.False(game.Top<MapController>().isEditMode);
                game.NoExceptions();

                // Restart keeps the same prefs file and server, so the login finds the same
                // account and loads its saved layout.
                game.Restart();
                game.ToMain();
                FridgeDecoration fridge = One<FridgeDecoration>();
                Assert.Equal(new[] { 7, 3 }, new[] { fridge.posX, fridge.posY });
                Assert.Equal(DecorationDirection.LeftBottom, fridge.currentDirection);
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<TableAndChairs>());
                // A stored table is still owned: its instance remains, flagged isInventory, and no
                // TableAndChairs is on the map.
                Assert.True(game.user.listDecorationInstance.Single(d => d.decorationId == 20003).isInventory);
                Assert.Equal(new[] { 8, 1 }, new[] { One<InventoryDecoration>().mainObjPosX, One<InventoryDecoration>().mainObjPosY });
                game.NoExceptions();
            }
        }

        // With the fridge in front of the only chair, the table can't be reached and edit mode can't end until it can.
        [Fact]
        public void EditModeEndsOnlyWhileEveryTableCanBeServedAndReached()
        {
            using (Game game = Start())
            {
                game.Click("ButtonEditMode");
                // This spot blocks the chair. The later drag of (8, 2) brings the fridge back to
                // where it started.
                Drag(game, "Fridge(Clone)", -8, -2);
                game.Click("Drop");
                Assert.False(game.Top<MainScene>().buttonEndEditMode.interactable);
                // host.Click is called directly because game.Click would fail the test on a "not
                // interactable" result.
                Assert.EndsWith("not interactable", game.host.Click("ButtonEndEditMode"));
                Assert.True(game.Top<MapController>().isEditMode);

                Drag(game, "Fridge(Clone)", 8, 2);
                game.Click("Drop");
                game.Click("ButtonEndEditMode");
                Assert.False(game.Top<MapController>().isEditMode);
                game.NoExceptions();
            }
        }

        // The drink machine, placed and dropped, is bought: the server's new instance stands where it was put and the price is paid.
        [Fact]
        public void AFacilityBoughtFromTheFurniturePageIsPlacedAndPaid()
        {
            using (Game game = Start())
            {
                long coins = game.user.coin;
                game.Click("ButtonFurniture");
                ClickRow(game, d => d is FacilityData && ((FacilityData)d).id == 4);
                // Choosing a row closes the page and leaves the new facility held on the map until
                // Drop.
                Assert.Null(game.Top<FurniturePage>());
                Drag(game, "Facility_4(Clone)", 3, 4);
                game.Click("Drop");
                // Single also proves the drop bought exactly one facility 4.
                FacilityInstanceData bought = game.user.listFacilityInstance.Single(f => f.facilityId == 4);
                Assert.Equal(new[] { 3, 4 }, new[] { bought.x, bought.y });
                // FacilityDecoration.id is the facility type, and instanceId is the server's
                // instance id. This ties the scene object to the bought instance.
                Assert.Equal(bought.id, UnityEngine.Object.FindObjectsOfType<FacilityDecoration>().Single(f => f.id == 4).instanceId);
                Assert.Equal(coins - 400, game.user.coin);
                game.NoExceptions();
            }
        }

        // A kitchen the coins can't pay for leads to the coin shop instead; a fountain at its own limit can't be chosen again.
        [Fact]
        public void FurnitureBeyondTheCoinsOrAtItsOwnLimitIsNotBought()
        {
            using (Game game = Start())
            {
                game.Click("ButtonFurniture");
                ClickRow(game, d => d is FacilityData && ((FacilityData)d).id == 5);
                // Unaffordable furniture opens the redirect popup aimed at the coin shop and
                // places nothing.
                Assert.Equal("payment_coin", game.Top<PopupRedirect>().redirectPage);
                Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<FacilityDecoration>(), f => f.id == 5);
                game.Click("ButtonClose");
                Assert.Null(game.Top<PopupRedirect>());

                game.Click("ButtonSpecial");
                game.Click("ButtonFDecoration");
                ClickRow(game, d => d is DecorationData && ((DecorationData)d).id == 50001);
                Drag(game, "FDec_50001(Clone)", 6, 2);
                game.Click("Drop");
                game.Click("ButtonFurniture");
                game.Click("ButtonSpecial");
                game.Click("ButtonFDecoration");
                FurnitureItem[] rows = game.Top<FurniturePage>().GetComponentsInChildren<FurnitureItem>();
                int fountain = Array.FindIndex(rows, r => r.data is DecorationData && ((DecorationData)r.data).id == 50001);
                // Once the fountain is owned, its row is disabled, so the click comes back "not
                // interactable".
                Assert.EndsWith("not interactable", game.host.Click("FurnitureItem(Clone)", fountain));
                // Only the first fountain was bought.
                Assert.Single(game.user.listDecorationInstance, d => d.decorationId == 50001);
                game.NoExceptions();
            }
        }

        // One of each placeable kind is bought where it is dropped (the table placed by the batch edit), a wallpaper
        // after a yes, into the storeroom; the next login shows them so.
        [Fact]
        public void DecorationsOfEachKindAreBoughtOnTheMapOrAfterAYes()
        {
            using (Game game = Start())
            {
                long coins = game.user.coin, gems = game.user.realCoin;
                // tabs lists the buttons clicked in order after ButtonFurniture to reach the row.
                // x and y are the target cells.
                var placed = new[]
                {
                    new { tabs = "ButtonFurniture", id = 20001, prefab = "TableChair_20001", x = 3, y = 6 },
                    new { tabs = "ButtonFurniture ButtonDecoration", id = 30001, prefab = "Dec_30001", x = 2, y = 3 },
                    new { tabs = "ButtonFurniture ButtonWallDecoration", id = 40001, prefab = "WallDec_40001", x = 2, y = 9 },
                    new { tabs = "ButtonSpecial ButtonFDecoration", id = 50001, prefab = "FDec_50001", x = 6, y = 2 },
                    new { tabs = "ButtonSpecial", id = 90001, prefab = "Pet_90001", x = 4, y = 4 },
                };
                foreach (var p in placed)
                {
                    game.Click("ButtonFurniture");
                    foreach (string tab in p.tabs.Split(' ')) game.Click(tab);
                    ClickRow(game, d => d is DecorationData && ((DecorationData)d).id == p.id);
                    // The chosen item spawns as "<prefab>(Clone)" and is found by that name
                    // wherever it first appears.
                    IsoGameObject held = UnityEngine.Object.FindObjectsOfType<IsoGameObject>().Single(o => o.name == p.prefab + "(Clone)");
                    // Example: held at (1, 1) with target (3, 6), it is dragged by (2, 5).
                    Drag(game, held.name, p.x - held.mainObjPosX, p.y - held.mainObjPosY);
                    game.Click("Drop");
                }
                game.Click("ButtonFurniture");
                game.Click("ButtonWallAndFloor");
                ClickRow(game, d => d is DecorationData && ((DecorationData)d).id == 10002);
                // The wallpaper is not placed. The yes buys it into the storeroom and the page
                // stays open.
                game.Click("ButtonConfirm");
                // Exactly one owned-instance row is shown afterwards: the wallpaper just bought.
                Assert.Single(game.Top<FurniturePage>().GetComponentsInChildren<FurnitureItem>(), r => r.data is DecorationInstanceData);
                game.Click("ButtonBack");
                game.Click("ButtonEndEditMode");
                // The six purchases cost 510 coins in all (100+60+70+200+80) plus 30 gems.
                Assert.Equal(coins - 100 - 60 - 70 - 200 - 80, game.user.coin);
                Assert.Equal(gems - 30, game.user.realCoin);
                game.NoExceptions();

                game.Restart();
                game.ToMain();
                foreach (var p in placed)
                {
                    // Single assumes the player owns one instance of each of these decorations.
                    DecorationInstanceData d = game.user.listDecorationInstance.Single(i => i.decoration.id == p.id);
                    // Each placed item must keep its target cell and be off the storeroom list.
                    Assert.Equal(new object[] { p.x, p.y, false }, new object[] { d.x, d.y, d.isInventory });
                    Assert.Single(UnityEngine.Object.FindObjectsOfType<IsoGameObject>(), o => o.name == p.prefab + "(Clone)" && o.instanceId == d.id);
                }
                Assert.True(game.user.listDecorationInstance.Single(i => i.decoration.id == 10002).isInventory);
                game.NoExceptions();
            }
        }

        // A wallpaper and a floor tile, bought, fill the room; a banner and a carpet, bought, replace the shown ones;
        // the furniture can still be moved; leaving edit mode keeps them, as the next login shows.
        [Fact]
        public void OwnedWallpaperFloorBannerAndCarpetAreAppliedAndKept()
        {
            using (Game game = Start())
            {
                // Each entry is "tabs:decorationId". The tabs are the buttons clicked after
                // ButtonFurniture.
                foreach (string tabs in new[] { "ButtonWallAndFloor:10002", "ButtonWallAndFloor ButtonFloorTile:60002", "ButtonFurniture ButtonWallDecoration:70002", "ButtonFurniture ButtonCarpet:80002" })
                {
                    int id = int.Parse(tabs.Split(':')[1]);
                    game.Click("ButtonFurniture");
                    foreach (string tab in tabs.Split(':')[0].Split(' ')) game.Click(tab);
                    ClickRow(game, d => d is DecorationData && ((DecorationData)d).id == id);
                    game.Click("ButtonConfirm");
                    // After the yes, the owned instance appears as a row and is clicked to apply
                    // it.
                    ClickRow(game, d => d is DecorationInstanceData && ((DecorationInstanceData)d).decoration.id == id);
                    // Ids below 70000 here are the wallpaper (10002) and the floor tile (60002),
                    // which cover the room with FillAll. The banner and carpet are placed with
                    // Drop.
                    game.Click(id < 70000 ? "FillAll" : "Drop");
                }
                Drag(game, "Fridge(Clone)", -1, 0);
                game.Click("Drop");
                // Furniture can still be dragged after the room looks are applied: 8 becomes 7.
                Assert.Equal(7, One<FridgeDecoration>().posX);
                game.Click("ButtonEndEditMode");
                game.NoExceptions();

                game.Restart();
                game.ToMain();
                Assert.Equal(new[] { 70002, 80002 }, new[] { game.user.bannerId, game.user.carpetId });
                // 120 entries, all 2: the 100 floor cells plus 20 across the two walls.
                Assert.Equal(Enumerable.Repeat(2, 120), game.user.listFloorData.Concat(game.user.listLWallData).Concat(game.user.listRWallData));
                Assert.Single(UnityEngine.Object.FindObjectsOfType<NameDecoration>(), b => b.name == "Banner_70002(Clone)");
                // A 10×10 room shows 100 Floor objects, each with tile id 2.
                Assert.Equal(Enumerable.Repeat(2, 100), UnityEngine.Object.FindObjectsOfType<Floor>().Select(f => f.floorTile.id));
                game.NoExceptions();
            }
        }

        // Unlock-room grows the room by one and the Main scene comes back with it; the next size waits for level 4.
        [Fact]
        public void TheRoomExpandsAndTheNextSizeWaitsForItsLevel()
        {
            using (Game game = Start())
            {
                long coins = game.user.coin;
                game.Click("ButtonFurniture");
                game.Click("ButtonWallAndFloor");
                game.Click("ButtonExpand");
                // The expand row carries no data, so it is picked by null.
                ClickRow(game, d => d == null);
                // 150 frames give the scene time to reload into Main at the new size.
                game.Frames(150);
                Assert.Equal("Main", game.scene);
                Assert.Equal(new[] { 11, 11 }, new[] { game.Top<MapController>().maxX, game.Top<MapController>().maxY });
                // 121 floors = 11 × 11.
                Assert.Equal(121, UnityEngine.Object.FindObjectsOfType<Floor>().Length);
                // One expansion costs 1000 coins.
                Assert.Equal(coins - 1000, game.user.coin);

                game.Click("ButtonFurniture");
                game.Click("ButtonWallAndFloor");
                game.Click("ButtonExpand");
                // The next size's row is shown but disabled at the player's current level.
                Assert.False(game.Top<FurniturePage>().GetComponentInChildren<FurnitureItem>().buttonItem.interactable);
                game.NoExceptions();
            }
        }
    }
}
