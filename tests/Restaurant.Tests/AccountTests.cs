using System;
using Dorretra.Config;
using SolneNo.UI_Page;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    // The account jobs: intro and title, guest and Facebook accounts, login, resume, Facebook binding, the restaurant's name.
    public class AccountTests
    {
        static LandingScene.SceneStep Step { get { return UnityEngine.Object.FindObjectOfType<LandingScene>().sceneStep; } }
        static string StoredId { get { return PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1"); } }

        // The intro video ends by itself or a tap skips it; on the title, a tap skips the title video.
        [Fact]
        public void TheIntroEndsOrIsSkippedAndTheTitleWaitsForATap()
        {
            using (Game game = new Game())
            {
                game.Frames(10);
                Assert.Equal("tapped the screen", game.host.TapScreen());
                game.Frames(2);
                Assert.Equal("Landing", game.scene);
                game.Frames(30);
                Assert.Equal(LandingScene.SceneStep.Opening, Step);
                game.Click("ImageBg");
                Assert.Equal(LandingScene.SceneStep.WaitPressStart, Step);
                game.NoExceptions();

                game.Restart();
                game.Frames(60);
                Assert.Equal("Opening", game.scene);
                game.Frames(20);
                Assert.Equal("Landing", game.scene);
                game.Frames(100);
                Assert.Equal(LandingScene.SceneStep.WaitPressStart, Step);
                game.NoExceptions();
            }
        }

        // Main with its start pages closed: the news read, today's daily login already seen (PlayerPrefs, as its page leaves them).
        static Game ToMainPage(Game game)
        {
            game.ToMain();
            foreach (DailyLoginData d in game.user.listDailyLogin)
            {
                PlayerPrefs.SetInt("DailyLoginNotShowToday_" + d.id, 1);
                PlayerPrefs.SetInt("DailyLoginNotShowTodayDate_" + d.id, DateTime.Now.Day);
            }
            for (int i = 0; i < 5 && game.Top<SubPage>() != null; i++) game.Click("ButtonBack");
            Assert.Null(game.Top<SubPage>());
            return game;
        }

        static void ToAccountChoice(Game game)
        {
            game.Frames(100);
            game.Click("ImageBg");
            game.Click("ImageBg");
            Assert.Equal(LandingScene.SceneStep.WaitCreateAcPopupAction, Step);
        }

        // Cancelling the guest popup returns to the account choice, and no account is made.
        [Fact]
        public void CancellingTheGuestPopupReturnsToTheAccountChoice()
        {
            using (Game game = new Game())
            {
                ToAccountChoice(game);
                game.Click("ButtonNewAC");
                Assert.NotNull(game.Top<PopupYesNo>());
                game.Click("ButtonCancel");
                Assert.Null(game.Top<PopupYesNo>());
                Assert.Equal(LandingScene.SceneStep.WaitCreateAcPopupAction, Step);
                Assert.Equal("-1", StoredId);
                game.Click("ButtonNewAC");
                Assert.NotNull(game.Top<PopupYesNo>());
                game.NoExceptions();
            }
        }

        // A stored id the server does not know (data -1) brings the account choice back.
        [Fact]
        public void AnUnknownStoredIdShowsTheAccountChoiceAgain()
        {
            using (Game game = new Game())
            {
                PlayerPrefs.SetString(DorretraSDKConfig.USER_ID_PREF, "424242");
                game.Frames(100);
                game.Click("ImageBg");
                game.Click("ImageBg");
                game.Frames(30);
                Assert.Equal("Landing", game.scene);
                Assert.Equal(LandingScene.SceneStep.WaitCreateAcPopupAction, Step);
                Assert.True(UnityEngine.Object.FindObjectOfType<LandingScene>().createAcountPopup.activeSelf);
                Assert.Null(PageManager.loadingPopup);
                game.NoExceptions();
            }
        }

        // Facebook on a new device creates an account bound to it; on another device it moves that account there.
        [Fact]
        public void FacebookCreatesAnAccountAndMovesItToAnotherDevice()
        {
            using (Game game = new Game())
            {
                ToAccountChoice(game);
                game.Click("ButtonFacebook");
                game.Frames(150);
                Assert.Equal("Main", game.scene);
                Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, game.user.fbId);
                string id = StoredId;
                Assert.Equal(game.user.id.ToString(), id);
                game.NoExceptions();

                game.Restart();
                PlayerPrefs.DeleteAll();
                string device = Environment.GetEnvironmentVariable("DEVICE_ID");
                Environment.SetEnvironmentVariable("DEVICE_ID", "another-device");
                ToAccountChoice(game);
                game.Click("ButtonFacebook");
                game.Frames(150);
                Environment.SetEnvironmentVariable("DEVICE_ID", device);
                Assert.Equal("Main", game.scene);
                Assert.Equal(id, StoredId);
                Assert.Equal(id, game.user.id.ToString());
                game.NoExceptions();

                // Back on the first device, which holds the same id: "account transferred", and its PlayerPrefs are wiped.
                game.Restart();
                game.Frames(100);
                game.Click("ImageBg");
                game.Click("ImageBg");
                Assert.Equal(SolneNo.Localization.Localization.Get("lbAccountTransferred"), game.Top<ConfirmMessagePopupPage>().textMessage.text);
                game.Click("ButtonConfirm");
                Assert.Equal("-1", StoredId);
                game.NoExceptions();
            }
        }

        // A refused check logs Facebook out and returns to the account choice.
        [Fact]
        public void ARefusedFacebookCheckLogsOutAndReturnsToTheAccountChoice()
        {
            string fbId = Environment.GetEnvironmentVariable("FB_TEST_USER_ID");
            Environment.SetEnvironmentVariable("FB_TEST_USER_ID", " ");
            try
            {
                using (Game game = new Game())
                {
                    ToAccountChoice(game);
                    game.Click("ButtonFacebook");
                    game.Frames(10);
                    Assert.False(Facebook.Unity.FB.IsLoggedIn);
                    Assert.Null(game.Top<ConfirmMessagePopupPage>());
                    Assert.Equal(LandingScene.SceneStep.WaitCreateAcPopupAction, Step);
                    Assert.Equal("-1", StoredId);
                    game.NoExceptions();
                }
            }
            finally { Environment.SetEnvironmentVariable("FB_TEST_USER_ID", fbId); }
        }

        // Back from the background, the re-login's user is merged into the one the game holds.
        [Fact]
        public void ResumingMergesTheNewDaysUser()
        {
            using (Game game = new Game().ToMain())
            {
                UserData user = game.user;
                int gifts = user.listGift.Count;
                game.server.clockOffset += 86400;
                Player.ApplicationPause(true);
                Player.ApplicationPause(false);
                game.Frames(30);
                Assert.Same(user, game.user);
                Assert.Equal(2, user.listDailyLogin[0].progress);
                Assert.True(user.listGift.Count > gifts);
                game.NoExceptions();
            }
        }

        // SettingsPage binds Facebook to the guest account; the same Facebook id on another account is a bind error.
        [Fact]
        public void SettingsBindsFacebookOnceAndRefusesItForAnotherAccount()
        {
            using (Game game = ToMainPage(new Game()))
            {
                game.Click("ButtonSetting");
                SettingsPage settings = game.Top<SettingsPage>();
                Assert.StartsWith("guest@", settings.TextUserID.text);
                game.Click("ButtonFb");
                game.Frames(30);
                Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, game.user.fbId);
                Assert.StartsWith("fb@", settings.TextUserID.text);
                game.NoExceptions();

                game.Restart();
                PlayerPrefs.DeleteAll();
                ToMainPage(game);
                game.Click("ButtonSetting");
                game.Click("ButtonFb");
                game.Frames(30);
                Assert.NotNull(game.Top<ConfirmMessagePopupPage>());
                Assert.False(Facebook.Unity.FB.IsLoggedIn);
                Assert.True(string.IsNullOrEmpty(game.user.fbId));
                Assert.StartsWith("guest@", game.Top<SettingsPage>().TextUserID.text);
                game.NoExceptions();
            }
        }

        // The banner opens NamePage; a new name goes to the server and onto the banner; an empty one cannot be sent.
        [Fact]
        public void TheBannerRenamesTheRestaurantButNotToNothing()
        {
            using (Game game = ToMainPage(new Game()))
            {
                string banner = game.Top<NameDecoration>().name;
                game.Tap(banner);
                Assert.NotNull(game.Top<NamePage>());
                Assert.Equal("typed into InputField", game.host.Type("InputField", ""));
                Assert.Contains("not interactable", game.host.Click("ButtonComfirm"));
                Assert.Equal("Dorretra", game.user.name);
                game.host.Type("InputField", "   ");
                game.Click("ButtonComfirm");   // refused softly: no error popup, the page stays
                Assert.Null(game.Top<ConfirmMessagePopupPage>());
                Assert.NotNull(game.Top<NamePage>());
                Assert.Equal("Dorretra", game.user.name);

                game.host.Type("InputField", "Chez Test");
                game.Click("ButtonComfirm");
                Assert.Equal("Chez Test", game.user.name);
                Assert.Equal("Chez Test", game.Top<NameDecoration>().textMeshName.text);
                Assert.Null(game.Top<NamePage>());
                game.NoExceptions();
            }
        }
    }
}
