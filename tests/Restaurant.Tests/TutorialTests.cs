using System.Linq;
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

        // J46: a new user starts in the tutorial. Its first step (the restaurant's name) goes from the overlay to the
        // banner, the name page and its confirm; the second (the shop) places a facility and a table and leaves edit mode.
        // The server records each (tutorial/complete) before the next step shows.
        [Fact]
        public void ANewUserGoesThroughTheNameAndShopTutorialSteps()
        {
            using (Game game = new Game(pastTutorial: false))
            {
                game.ToMain();
                Assert.Equal(0, game.user.tutorialStep);
                Assert.NotNull(game.Top<TutorialName>());
                game.Click("Tutorial");
                game.Tap("Banner_70001(Clone)");
                Assert.NotNull(game.Top<NamePage>());
                Assert.Equal("no tutorial panel takes taps", game.host.Click("Tutorial"));
                Assert.Equal("typed into InputField", game.host.Type("InputField", "Bistro"));
                Press(game, "ButtonComfirm");
                Assert.Equal("Bistro", game.user.name);
                Assert.Equal(1, game.user.tutorialStep);
                Assert.Null(game.Top<TutorialName>());
                Assert.NotNull(game.Top<TutorialShop>());

                Press(game, "ButtonFurniture", "FurnitureItem(Clone)", "Drop", "Tutorial", "ButtonFurniture", "ButtonFurniture", "FurnitureItem(Clone)", "Drop", "ButtonEndEditMode");
                Assert.Equal(2, game.user.tutorialStep);
                Assert.Null(game.Top<TutorialShop>());
                Assert.NotNull(game.Top<TutorialSupplier>());
                Assert.NotEmpty(game.user.listFacilityInstance);
                game.NoExceptions();
            }
        }

        // J46: a feature tutorial (LevelUp) shows with the first level-up popup only; closing that popup marks it seen.
        [Fact]
        public void TheLevelUpTutorialShowsOnce()
        {
            using (Game game = RewardsTests.Enter(new Game()))
            {
                RewardsTests.NearLevelTwo(game);
                game.Click("ButtonDailyMission");
                game.Click("ButtonCliam");
                Assert.NotNull(game.Top<TutorialLevelUp>());
                game.Click("Tutorial");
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
    }
}
