using System.Linq;
using SolneNo.UI_Page;
using Xunit;

namespace Restaurant.Tests
{
    public class RewardsTests
    {
        // Main entered and the start's pages (news, then the daily login) closed as a player would.
        static Game Enter(Game game)
        {
            game.ToMain();
            while (game.Top<NewsPage>() != null) game.Click("ButtonBack");
            game.Frames(60);
            if (game.Top<DailyLoginPage>() != null) game.Click("ButtonBack");
            Assert.Empty(game.Top<MainScene>().subPageList);
            return game;
        }

        // J33: the login mission is done on entering; its claim pays the reward and its card goes to the rack.
        [Fact]
        public void AFinishedDailyMissionPaysItsRewardAndItsCardTakesItsPlace()
        {
            using (Game game = Enter(new Game()))
            {
                long coins = game.user.coin;
                game.Click("ButtonDailyMission");
                Assert.Equal(6, game.Top<DailyMissionPage>().GetComponentsInChildren<DailyMissionItem>().Length);
                game.Click("ButtonCliam");
                game.Frames(60);
                Assert.Equal(coins + 100, game.user.coin);
                Assert.True(game.user.listDailyMission.Single(m => m.id == 1).isClaimed);
                DailyMissionPage page = game.Top<DailyMissionPage>();
                Assert.Equal(5, page.GetComponentsInChildren<DailyMissionItem>().Length);
                Assert.True(page.listIdleCardTrans[0].gameObject.activeSelf);
                game.NoExceptions();
            }
        }

        // J35: after the news the daily login page shows today's stamp; it closes once the stamp is down, the day's
        // reward waits as a gift, and it shows once a day.
        [Fact]
        public void TheDailyLoginPageFollowsTheNewsOnceADay()
        {
            using (Game game = new Game())
            {
                game.ToMain();
                while (game.Top<NewsPage>() != null) game.Click("ButtonBack");
                Assert.Contains("DAY07", game.host.Show());
                game.Click("ButtonBack");
                Assert.NotNull(game.Top<DailyLoginPage>());
                game.Frames(60);
                game.Click("ButtonBack");
                Assert.Null(game.Top<DailyLoginPage>());
                Assert.Contains(game.user.listGift, g => g.reason == 17 && g.amount == 100);

                game.Restart();
                game.ToMain();
                while (game.Top<NewsPage>() != null) game.Click("ButtonBack");
                game.Frames(60);
                Assert.Null(game.Top<DailyLoginPage>());
                game.NoExceptions();
            }
        }
    }
}
