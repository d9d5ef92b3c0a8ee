using System.Linq;
using Xunit;

namespace Restaurant.Tests
{
    public class TutorialTests
    {
        // J46: a new user starts in the tutorial; its first step (the restaurant's name) goes from the overlay to the
        // banner, the name page and its confirm, which the server records (tutorial/complete) before the next step shows.
        [Fact]
        public void ANewUserNamesTheRestaurantInTheFirstTutorialStep()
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
                game.Click("ButtonComfirm");
                Assert.Equal("Bistro", game.user.name);
                Assert.Equal(1, game.user.tutorialStep);
                Assert.Null(game.Top<TutorialName>());
                Assert.NotNull(game.Top<TutorialShop>());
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
