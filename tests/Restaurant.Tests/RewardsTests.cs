using System.Linq;
using System.Text.Json.Nodes;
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

        // Play that these tests do not repeat (tips collected elsewhere, exp earned): back at level 1, "Happy guests" is
        // done and its 30 exp will take the player to level 2; the client learns it on the next start.
        internal static void NearLevelTwo(Game game)
        {
            game.server.ChangeUser(game.user.id, u => { u["l"] = 1; u["etnl"] = 50; u["e"] = 40; u["da"][0]["c"] = 1; u["da"][4]["p"] = 5; });
            game.Restart();
            Enter(game);
        }

        // The login mission is done on entering; its claim pays the reward and its card goes to the rack.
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

        // After the news the daily login page shows today's stamp; it closes once the stamp is down, the day's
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
    
        // A claim that brings the level up opens PopupLevelUp with the level's rewards and unlocks; ButtonShare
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
                game.TapThrough();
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
    
        // Reaching level 2 finishes "Rising Star"; its claim pays two of item 30001, reports the achievement and
        // the next of its kind ("Famous") takes its row.
        [Fact]
        public void AClaimedAchievementPaysAndTheNextOfItsKindTakesItsRow()
        {
            using (Game game = Enter(new Game()))
            {
                NearLevelTwo(game);
                game.Click("ButtonDailyMission");
                game.Click("ButtonCliam");
                game.TapThrough();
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
    
        // The news the server sends at login: one per banner action (ids from 1).
        static void News(Game game, params string[] actions)
        {
            game.server.ChangeSeed(s => s["daily_news_arr"] = new JsonArray(actions.Select((ru, i) => (JsonNode)new JsonObject { ["id"] = i + 1, ["bu"] = "", ["ru"] = ru }).ToArray()));
        }

        // One NewsPage per news on entering Main, each banner doing its action; one marked "don't show today"
        // stays away on the next start, the others come again.
        [Fact]
        public void NewsBannersRunTheirActionsAndDontShowTodayHolds()
        {
            using (Game game = new Game())
            {
                News(game, "action:lucky_draw", "action:payment", "action:play_ads", "action:app_store", "https://news.example/a");
                game.ToMain();
                game.Click("Banner");
                Assert.NotNull(game.Top<LuckyDrawPage>());
                game.Click("ButtonBack");
                game.Click("ButtonBack");
                game.Click("Banner");
                Assert.Equal(PopupPayment.PopupTab.Gem, game.Top<PopupPayment>().popuptab);
                game.Click("ButtonClose");
                game.Click("ButtonBack");
                game.Click("Banner");
                Assert.Contains(game.user.listGift, g => g.reason == 16);
                game.Click("ButtonClose");
                game.Click("ButtonBack");
                game.Click("Banner");
                Assert.Contains(game.user.listGift, g => g.reason == 7);
                Assert.Equal("market://details?id=" + UnityEngine.Application.identifier, UnityEngine.Application.openedUrls.Last());
                game.Click("ButtonClose");
                game.Click("ButtonBack");
                game.Click("Banner");
                Assert.Equal("https://news.example/a", UnityEngine.Application.openedUrls.Last());
                Assert.StartsWith("NewsPage", game.host.Toggle("ToggleNotShowToday"));
                game.Click("ButtonBack");
                Assert.Null(game.Top<NewsPage>());
                Assert.NotNull(game.Top<DailyLoginPage>());

                game.Restart();
                game.ToMain();
                int shown = 0;
                for (; game.Top<NewsPage>() != null; shown++) game.Click("ButtonBack");
                Assert.Equal(4, shown);
                game.NoExceptions();
            }
        }

        // ButtonAds plays an ad; a finished one is rewarded (update-unity-ads: a gift of 50 coins), a skipped one
        // only says so.
        [Fact]
        public void AFinishedAdIsRewardedAndASkippedOneIsNot()
        {
            using (Game game = Enter(new Game()))
            {
                game.Click("ButtonAds");
                Assert.Contains("You got a reward", game.host.Show());
                Assert.Single(game.user.listGift, g => g.reason == 16 && g.amount == 50);
                game.Click("ButtonClose");

                UnityEngine.Advertisements.Advertisement.TestSkipNextAd();
                game.Click("ButtonAds");
                Assert.Contains(SolneNo.Localization.Localization.Get("lbUnityAdsFailReward"), game.host.Show());
                Assert.Single(game.user.listGift, g => g.reason == 16);
                game.NoExceptions();
            }
        }
    
        // The lucky draw page steps through the draws, shows a draw's details, and a confirmed draw costs its price
        // and shows the prize card until it is tapped away.
        [Fact]
        public void ALuckyDrawCostsItsPriceAndShowsThePrize()
        {
            using (Game game = Enter(new Game()))
            {
                int gems = game.user.realCoin;
                game.Click("ButtonLuckyDraw");
                LuckyDrawPage page = game.Top<LuckyDrawPage>();
                Assert.Equal("50", page.textPrice.text);
                game.Click("ButtonNext");
                Assert.Equal("1000", page.textPrice.text);
                game.Click("ButtonDetail");
                Assert.NotNull(game.Top<PopupWebview>());
                game.Click("ButtonClose");
                game.Click("ButtonPrevious");
                game.Click("ButtonDraw");
                game.Click("ButtonConfirm");
                Assert.Equal(gems - 50, game.user.realCoin);
                game.Frames(30);
                LuckyDrawItem card = game.Top<LuckyDrawItem>();
                Assert.True(card.noticeContent.gameObject.activeSelf);
                game.Click("LuckyDrawItem(Clone)/ButtonConfirm");
                Assert.Null(game.Top<LuckyDrawItem>());
                game.NoExceptions();
            }
        }

        // With fewer gems than the draw costs, nothing is drawn and the player is offered the shop's gem tab.
        [Fact]
        public void TooFewGemsForALuckyDrawLeadToTheShop()
        {
            using (Game game = Enter(new Game()))
            {
                game.server.ChangeUser(game.user.id, u => u["rc"] = 30);
                game.Restart();
                Enter(game);
                game.Click("ButtonLuckyDraw");
                game.Click("ButtonDraw");
                Assert.Null(game.Top<PopupYesNo>());
                game.Click("ButtonRedirect");
                Assert.Equal(PopupPayment.PopupTab.Gem, game.Top<PopupPayment>().popuptab);
                Assert.Equal(30, game.user.realCoin);
                game.NoExceptions();
            }
        }
    
        // The day's first spin of the wheel is free, the next ones cost as many gems as spins made; the wheel stops
        // on the slot the server drew and the popup names that prize.
        [Fact]
        public void TheWheelSpinsFreeOnceThenForGemsAndStopsOnTheDrawnSlot()
        {
            using (Game game = Enter(new Game()))
            {
                game.Click("ButtonLuckyWheel");
                DailyLuckyDrawPage page = game.Top<DailyLuckyDrawPage>();
                Assert.Equal("1", page.textFreeSpinTimes.text);
                game.Click("ButtonFreeSpin");
                AssertStopsOnThePrize(game, page);
                Assert.True(page.buttonSpin.gameObject.activeSelf);
                Assert.Equal("1", page.textPrice.text);
                game.Click("ButtonSpin");
                Assert.Equal("1", game.Top<PopupYesNo>().textPrice.text);
                game.Click("ButtonConfirm");
                AssertStopsOnThePrize(game, page);
                Assert.Equal("2", page.textPrice.text);
                Assert.Equal(2, game.user.dailyLuckyDrawNum);
                game.NoExceptions();
            }
        }

        static void AssertStopsOnThePrize(Game game, DailyLuckyDrawPage page)
        {
            game.Frames(90);
            RewardItem slot = page.listItemIcon[UnityEngine.Mathf.RoundToInt(page.wheel.localEulerAngles.z / 36f) % 10];
            Assert.EndsWith("]x" + slot.rewardData.amount, game.Top<ConfirmMessagePopupPage>().textTitle.text);
            game.Click("ButtonClose");
        }
    
        // Sound and music switched off in the settings stay off on the next start (the music playing is muted);
        // ButtonBack closes.
        [Fact]
        public void SoundAndMusicSettingsAreKeptAcrossStarts()
        {
            using (Game game = Enter(new Game()))
            {
                game.Click("ButtonSetting");
                SettingsPage page = game.Top<SettingsPage>();
                Assert.True(page.ButtonSoundOff.gameObject.activeSelf);
                game.Click("ButtonSfxOff");
                game.Click("ButtonBgmOff");
                Assert.True(page.ButtonSoundOn.gameObject.activeSelf && page.ButtonBgmOn.gameObject.activeSelf);
                game.Click("ButtonBack");
                Assert.Null(game.Top<SettingsPage>());

                game.Restart();
                Enter(game);
                Assert.All(UnityEngine.Object.FindObjectsOfType<UnityEngine.AudioSource>().Where(a => a.isPlaying), a => Assert.True(a.mute));
                Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<UnityEngine.AudioSource>().Where(a => a.isPlaying));
                game.Click("ButtonSetting");
                page = game.Top<SettingsPage>();
                Assert.True(page.ButtonSoundOn.gameObject.activeSelf && page.ButtonBgmOn.gameObject.activeSelf);
                game.NoExceptions();
            }
        }
    
        // Every daily mission claimed, closing the page asks for a rating; ButtonConfirm opens the store and the
        // reward (10 gems) comes as a gift. A second claim (a news banner's) is told it was already claimed.
        [Fact]
        public void TheRatingRewardIsGrantedOnceAndASecondClaimIsRefused()
        {
            using (Game game = new Game())
            {
                News(game, "action:app_store");
                Enter(game);
                game.server.ChangeUser(game.user.id, u => { foreach (JsonNode m in u["da"].AsArray()) m["p"] = m["a"].DeepClone(); });
                game.Restart();
                Enter(game);
                game.Click("ButtonDailyMission");
                for (int i = 0; i < 6; i++) { game.Click("ButtonCliam"); game.Frames(10); }
                game.Click("ButtonBack");
                Assert.NotNull(game.Top<PopupAskRating>());
                game.Click("ButtonConfirm");
                Assert.Equal("market://details?id=" + UnityEngine.Application.identifier, UnityEngine.Application.openedUrls.Last());
                Assert.Contains("Thank you for rating", game.host.Show());
                Assert.Single(game.user.listGift, g => g.reason == 7 && g.amount == 10);
                game.Click("ButtonClose");

                game.Restart();
                game.ToMain();
                game.Click("Banner");
                Assert.Contains("already been claimed", game.host.Show());
                Assert.Single(game.user.listGift, g => g.reason == 7);
                game.NoExceptions();
            }
        }
    
        // The shop lists payment_arr's products in their tabs (packages on both); the billing stand-in leaves a
        // purchase unpaid and nothing is granted, until the test approves one: the server checks its receipt and grants
        // it, once.
        [Fact]
        public void TheShopGrantsOnlyAPaidPurchaseThatTheServerVerified()
        {
            using (Game game = Enter(new Game()))
            {
                game.Click("ButtonAddDiamond");
                PopupPayment shop = game.Top<PopupPayment>();
                Assert.Equal(new[] { "com.example.restaurant.package.starter", "com.example.restaurant.realcoin.small" }, shop.displayItemList.Select(i => i.data.productID));
                Assert.StartsWith("PopupPayment", game.host.Toggle("coinsToggle"));
                game.Frames();
                Assert.Equal(new[] { "com.example.restaurant.package.starter", "com.example.restaurant.coin.small" }, shop.displayItemList.Select(i => i.data.productID));
                long coins = game.user.coin;
                System.Action buy = () =>
                {
                    game.Click("com_example_restaurant_coin_small(Clone)");
                    game.Click("ButtonConfirm");
                    game.Frames(30);
                };
                buy();
                Assert.Equal(coins, game.user.coin);
                UnityEngine.Purchasing.UnityPurchasing.TestApproveNextPurchase();
                buy();
                Assert.Equal(coins + 1000, game.user.coin);
                buy();
                Assert.Equal(coins + 1000, game.user.coin);
                game.NoExceptions();
            }
        }
    
        // Tapping the menu board opens the book with one dish per unlocked recipe, to look at only (no order
        // button in one's own restaurant).
        [Fact]
        public void TheMenuBoardOpensTheBookOfTheUnlockedDishes()
        {
            using (Game game = Enter(new Game()))
            {
                game.Tap("Menu(Clone)");
                BookPage page = game.Top<BookPage>();
                int dishes = Singleton<GameDataManager>.Instance.GetUnlockRecipeList(game.user.listUnlockRecipe).Select(r => r.produceItemId).Distinct().Count();
                Assert.NotEqual(0, dishes);
                Assert.Equal(dishes, page.book.GetComponentsInChildren<IconBase>().Length);
                Assert.False(page.buttonOrder.gameObject.activeSelf);
                game.Click("ButtonBack");
                Assert.Null(game.Top<BookPage>());
                game.NoExceptions();
            }
        }
    }
}
