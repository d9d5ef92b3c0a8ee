using System.Linq;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    public class TutorialTests
    {
        // A player's presses, each once the tutorial's bubble text is out (a press while it types only completes it).
        static void Press(Game game, params string[] buttons)
        {
            foreach (string b in buttons)
            {
                game.Click(b);
                game.Frames(60);
            }
        }

        // A player's tap on a map object, then the bubble's text read out.
        static void Tap(Game game, string name, int index = 0)
        {
            game.Tap(name, index);
            game.Frames(60);
        }

        // The tap on this one of the objects that share its name (the tutorial's courier, its dish over the salad bar).
        static void Tap(Game game, Component c)
        {
            Tap(game, c.name, Object.FindObjectsOfType<Transform>().Where(t => t.name == c.name && t.gameObject.activeInHierarchy).ToList().IndexOf(c.transform));
        }

        // A new user goes through the whole tutorial, each step recorded by the server (tutorial/complete) before the
        // next shows: the restaurant's name; the shop (a facility and a table placed); the supplier (an order sped up, its
        // courier tapped); the salad bar (a dish sped up and collected); the orders (the tutorial's order served; its exp
        // takes the player to level 2, and closing that popup resumes the tutorial); the lucky draw
        // (a staff member drawn for 50 gems); the staff (the new one put on duty). The news follow.
        [Fact]
        public void ANewUserGoesThroughTheWholeTutorial()
        {
            using (Game game = new Game(pastTutorial: false))
            {
                game.ToMain();
                Assert.Equal(0, game.user.tutorialStep);
                game.Click("Tutorial");
                game.Tap("Banner_70001(Clone)");
                Assert.Equal("typed into InputField", game.host.Type("InputField", "Bistro"));
                game.Frames(60);
                Press(game, "ButtonComfirm");
                Assert.Equal("Bistro", game.user.name);
                Assert.NotNull(game.Top<TutorialShop>());

                Press(game, "ButtonFurniture", "FurnitureItem(Clone)", "Drop", "Tutorial", "ButtonFurniture", "ButtonFurniture", "FurnitureItem(Clone)", "Drop", "ButtonEndEditMode");
                Assert.NotEmpty(game.user.listFacilityInstance);
                game.TapThrough();
                Tap(game, "Supplier(Clone)");
                Press(game, "ButtonNonMeat", "SupplierItem(Clone)", "ProductionContent", "ButtonConfirm", "Tutorial");
                Tap(game, Singleton<TutorialManager>.Instance.GetTutorialSupplierUnit());
                Assert.Equal(3, game.user.tutorialStep);

                Tap(game, "Facility_2(Clone)");
                Press(game, "FacilityItem(Clone)", "ProductionContent", "ButtonConfirm");
                Tap(game, Object.FindObjectsOfType<CollectItem>().Single(c => c.parentTransform.GetComponentInParent<FacilityDecoration>() != null));
                Assert.Equal(4, game.user.tutorialStep);

                Press(game, "ButtonMission");
                game.TapThrough();
                int coins = game.user.coin;
                Press(game, "ButtonServe", "Tutorial");
                Assert.Equal(5, game.user.tutorialStep);
                Assert.Equal(2, game.user.level);
                Assert.Equal(coins + 66 + 200, game.user.coin);      // the order card's coins, and level 2's
                Assert.Equal(300 - 1 - 1 + 2, game.user.realCoin);   // the two speed-ups, and level 2's gems
                Assert.NotNull(game.Top<PopupLevelUp>());
                Press(game, "ButtonClose");
                Assert.NotNull(game.Top<TutorialLuckyDraw>());

                int gems = game.user.realCoin;
                game.TapThrough();
                Press(game, "ButtonLuckyDraw", "ButtonDraw", "ButtonConfirm");
                game.Frames(60);   // the drawn card's bubble text
                Press(game, "LuckyDrawItem(Clone)/ButtonConfirm");
                Assert.Equal(6, game.user.tutorialStep);
                Assert.Equal(gems - 50, game.user.realCoin);
                StaffInstanceData drawn = game.user.listStaffInstance.Last();

                Press(game, "ButtonStaff");
                game.TapThrough();
                game.Click("StaffItem(Clone)", 1);
                game.Frames(60);
                Press(game, "ButtonOnDuty");
                game.TapThrough();
                Assert.NotEqual(-1, game.user.GetStaffSlotId(drawn));
                Assert.Equal(7, game.user.tutorialStep);
                Assert.Null(game.Top<TutorialPanel>());
                Assert.NotNull(game.Top<NewsPage>());
                game.NoExceptions();
            }
        }

        // A feature tutorial (LevelUp) shows with the first level-up popup only; closing that popup marks it seen.
        [Fact]
        public void TheLevelUpTutorialShowsOnce()
        {
            using (Game game = RewardsTests.Enter(new Game()))
            {
                RewardsTests.NearLevelTwo(game);
                game.Click("ButtonDailyMission");
                game.Click("ButtonCliam");
                Assert.NotNull(game.Top<TutorialLevelUp>());
                game.TapThrough();
                game.Click("ButtonClose");
                Assert.Equal(1, Singleton<TutorialManager>.Instance.GetTutorialFeatureStatus(TutorialManager.TutorialFeature.LevelUp));

                game.server.ChangeUser(game.user.id, u => { u["e"] = 190; u["da"][4]["c"] = 0; });
                game.Restart();
                RewardsTests.Enter(game);
                game.Click("ButtonDailyMission");
                game.Click("ButtonCliam");
                Assert.Equal(3, game.user.level);
                Assert.NotNull(game.Top<PopupLevelUp>());
                Assert.Null(game.Top<TutorialLevelUp>());
                game.NoExceptions();
            }
        }

        static int Seen(TutorialManager.TutorialFeature feature) { return Singleton<TutorialManager>.Instance.GetTutorialFeatureStatus(feature); }

        // Each feature tutorial shows the first time its feature opens and not again (kept in PlayerPrefs): the
        // market, the car, the ranking; the friends' page, and its second part on the first visit to a friend's restaurant
        // (the Book there moves it on).
        [Fact]
        public void EachFeatureTutorialShowsOnce()
        {
            using (Game game = RewardsTests.Enter(new Game()))
            {
                game.server.ChangeUser(game.user.id, u => { u["l"] = 8; u["etnl"] = 1200; });
                game.Restart();
                RewardsTests.Enter(game);
                for (int round = 0; round < 2; round++)
                    foreach (string open in new[] { "ButtonTransaction", "CarMission(Clone)", "ButtonRanking" })
                    {
                        if (open.EndsWith("(Clone)")) game.Tap(open); else game.Click(open);
                        Assert.Equal(round == 0, game.Top<TutorialPanel>() != null);
                        game.TapThrough();
                        Assert.Null(game.Top<TutorialPanel>());
                        game.Click("ButtonBack");
                    }
                Assert.Equal(1, Seen(TutorialManager.TutorialFeature.Transaction));
                Assert.Equal(1, Seen(TutorialManager.TutorialFeature.CarMission));
                Assert.Equal(1, Seen(TutorialManager.TutorialFeature.Ranking));

                for (int visit = 0; visit < 2; visit++)
                {
                    game.Click("ButtonFriends");
                    Assert.Equal(visit == 0, game.Top<TutorialFriendMissionPartOne>() != null);
                    game.TapThrough();
                    game.Click("FriendItem(Clone)");
                    game.Frames(200);
                    Assert.Equal(visit == 0, game.Top<TutorialFriendMissionPartTwo>() != null);
                    Press(game, "ButtonMenu");
                    game.TapThrough();
                    Assert.Null(game.Top<TutorialPanel>());
                    game.Click("ButtonBack");
                    game.Click("ButtonHome");
                    game.Frames(200);
                }
                Assert.Equal(1, Seen(TutorialManager.TutorialFeature.FriendMissionPartOne));
                Assert.Equal(1, Seen(TutorialManager.TutorialFeature.FriendMissionPartTwo));
                game.NoExceptions();
            }
        }
    }
}
