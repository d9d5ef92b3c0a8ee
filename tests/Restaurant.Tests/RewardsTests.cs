using System.Linq;
using SolneNo.UI_Page;
using Xunit;

namespace Restaurant.Tests
{
    public class RewardsTests
    {
        // Main entered and the start's pages (news, then the daily login) closed as a player would.
        internal static Game Enter(Game game, bool facebook = false)
        {
            if (!facebook) game.ToMain();
            else
            {
                game.Frames(100);
                game.Click("ImageBg");
                game.Click("ImageBg");
                game.Click("ButtonFacebook");
                game.Frames(150);
            }
            while (game.Top<NewsPage>() != null) game.Click("ButtonBack");
            game.Frames(60);
            if (game.Top<DailyLoginPage>() != null) game.Click("ButtonBack");
            Assert.Empty(game.Top<MainScene>().subPageList);
            return game;
        }

        // Play that these tests do not repeat (tips collected elsewhere, exp earned): "Happy guests" is done and its
        // 30 exp will take the player to level 2; the client learns it on the next start.
        static void NearLevelTwo(Game game)
        {
            game.server.ChangeUser(game.user.id, u => { u["e"] = 90; u["da"][0]["c"] = 1; u["da"][4]["p"] = 5; });
            game.Restart();
            Enter(game);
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
    
        // J40: a claim that brings the level up opens PopupLevelUp with the level's rewards and unlocks; ButtonShare
        // posts through the Facebook stand-in.
        [Fact]
        public void LevelUpShowsTheRewardsAndWhatUnlockedAndShares()
        {
            using (Game game = Enter(new Game(), facebook: true))
            {
                NearLevelTwo(game);
                long coins = game.user.coin;
                game.Click("ButtonDailyMission");
                game.Click("ButtonCliam");
                PopupLevelUp popup = game.Top<PopupLevelUp>();
                Assert.Equal(2, game.user.level);
                Assert.Equal(coins + 200, game.user.coin);
                Assert.Equal(new[] { "x200", "x2" }, popup.rewardContent.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).Where(t => t != ""));
                Assert.NotEqual(0, popup.unlockContent.childCount);
                string posted = null;
                System.Action<UnityEngine.LogType, string> log = (type, message) => { if (message.StartsWith("FbShareLinkCallback")) posted = message; };
                UnityEngine.Debug.onLog += log;
                game.Click("ButtonShare");
                UnityEngine.Debug.onLog -= log;
                Assert.Matches("PostId: \\d+_\\d+", posted);
                Assert.Null(game.Top<PopupLevelUp>());
                game.NoExceptions();
            }
        }
    
        // J34: reaching level 2 finishes "Rising Star"; its claim pays two of item 30001, reports the achievement and
        // the next of its kind ("Famous") takes its row.
        [Fact]
        public void AClaimedAchievementPaysAndTheNextOfItsKindTakesItsRow()
        {
            using (Game game = Enter(new Game()))
            {
                NearLevelTwo(game);
                game.Click("ButtonDailyMission");
                game.Click("ButtonCliam");
                game.Click("ButtonClose");
                game.Click("ButtonBack");
                int items = game.user.listItemInstance.Where(i => i.id == 30001).Sum(i => i.amount);
                game.Click("ButtonAchievement");
                AchievementItem row = game.Top<AchievementPage>().GetComponentsInChildren<AchievementItem>()[0];
                Assert.Equal("Rising Star", row.textTitle.text);
                game.Click("ButtonCliam");
                Assert.Equal(items + 2, game.user.listItemInstance.Where(i => i.id == 30001).Sum(i => i.amount));
                Assert.Equal("Famous", row.textTitle.text);
                Assert.Equal("2/5", row.textProgress.text);
                Assert.True(Singleton<SocialManager>.Instance.IsAchievementCompleted("ach_level_1"));
                game.NoExceptions();
            }
        }
    }
}
