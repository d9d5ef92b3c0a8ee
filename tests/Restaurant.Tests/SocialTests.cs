/*
 * Drives the game through its UI to check friends, mail, friend missions, ranking and Facebook
 * invites, switching between accounts on one server. Open skips the daily pop-ups, and As restarts
 * the app as a new guest or as a stored id. Ask, Friends and Order chain those steps into friend
 * requests and orders, so one test can play both sides by switching accounts. State carries
 * through the single Game per test and its server, and the current account's data is read back
 * through game.user after each click. Every test ends with NoExceptions, and As calls it before
 * each switch as well.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    // Friends, mail, friend missions, ranking and Facebook invites.
    public class SocialTests
    {
        // The player already saw today's news and sign-in page, so Main opens with nothing over it.
        static Game Open(Game game)
        {
            // Returns the same Game, so callers can chain on it or wrap it in using.
            return game.SeenToday().ToMain();
        }

        // The same server from another device: a new guest account, or the stored id of an earlier one.
        static string As(Game game, string id = null)
        {
            // Checks the session about to be left before its data is wiped, so an error from that
            // account fails the test before the switch.
            game.NoExceptions();
            // Clearing all prefs drops the stored user id; without a given id, the restart then
            // signs up a fresh guest account.
            PlayerPrefs.DeleteAll();
            // Restoring only the id pref is enough for the restart to log back in as that player.
            if (id != null) PlayerPrefs.SetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, id);
            game.Restart();
            // The id is read after Open, from the account the server handed back, so the caller
            // learns a new guest's id.
            return Open(game).user.id.ToString();
        }

        // The current player asks the player in row n of the global list to be friends.
        static void Ask(Game game, int row)
        {
            // TapThrough taps past whatever the Friends page shows on opening, before the Global
            // tab is pressed.
            game.Click("ButtonFriends");
            game.TapThrough();
            game.Click("ButtonGlobal");
            game.Click("FriendItem(Clone)", row);
            // Opening a row loads the other restaurant as a scene; 200 frames let it finish before
            // the add button is looked up.
            game.Frames(200);
            game.Click("ButtonAddFriend");
        }

        // Two players who are friends: the second asked the first, who accepted. Ends on the first's device.
        static (string, string) Friends(Game game)
        {
            // a has to be read before As runs, because As wipes the prefs and logs in as the new
            // player b.
            string a = Open(game).user.id.ToString(), b = As(game);
            // b asks global row 1; a later accepts this request from the mail, so that row has to
            // be a.
            Ask(game, 1);
            // Back on a's account, the first Accept in the mail answers b's request.
            As(game, a);
            game.Click("ButtonMail");
            game.Click("ButtonAccept");
            game.Click("ButtonBack");
            // Both ids are returned while the device is a's, so callers start as the first player.
            return (a, b);
        }

        // The first player, on the friend's restaurant, orders n of the dish in book row `dish`.
        static void Order(Game game, int dish, int n)
        {
            game.Click("ButtonFriends");
            game.TapThrough();
            // Row 1 of the friends list is the friend made by Friends.
            game.Click("FriendItem(Clone)", 1);
            game.Frames(200);
            game.Click("ButtonMenu");
            game.Click("IconBase(Clone)", dish);
            game.Click("ButtonOrder");
            // The order starts at one, so the loop presses plus n-1 times: Order(game, 3, 2)
            // presses it once for an order of two.
            for (int i = 1; i < n; i++) game.Click("ButtonItemPlus");
            game.Click("ButtonConfirm");
        }

        /// <summary>
        /// The player being visited, kept on the GameDataManager singleton; the first test shows it
        /// is null again once the player is back home.
        /// </summary>
        static FriendUserData Visited { get { return Singleton<GameDataManager>.Instance.tempUserData; } }

        [Fact]
        public void TheFriendsListVisitsTheDefaultFriendAndAnotherPlayerWhoIsAskedToBeAFriend()
        {
            using (Game game = Open(new Game()))
            {
                game.Click("ButtonFriends");
                game.TapThrough();
                game.Click("FriendItem(Clone)");
                game.Frames(200);
                // The first row opens the default friend, whose id is -1 and whose restaurant name
                // shows on screen.
                Assert.Equal("FriendMain", game.scene);
                Assert.Equal(-1, Visited.id);
                Assert.Contains("Grandma's Diner", game.host.Show());
                // One FacilityDecoration per facility in the visited data shows the scene was
                // built from the friend's data, not the player's own.
                Assert.Equal(Visited.listFacilityInstance.Count, UnityEngine.Object.FindObjectsOfType<FacilityDecoration>().Length);
                Assert.False(game.Top<FriendMainScene>().buttonAddFriend.gameObject.activeSelf);
                game.Click("ButtonHome");
                game.Frames(200);
                Assert.Equal("Main", game.scene);

                // Row 0 of the global list is another player; asking sends the request, hides the
                // add button and records that player with status kAcceptMail in the player's own
                // list.
                Ask(game, 0);
                Assert.Equal("Rival Bistro", Visited.name);
                Assert.Equal(Visited.listFacilityInstance.Count, UnityEngine.Object.FindObjectsOfType<FacilityDecoration>().Length);
                Assert.False(game.Top<FriendMainScene>().buttonAddFriend.gameObject.activeSelf);
                Assert.Equal(FriendData.FriendStatus.kAcceptMail, game.user.listFriend.Single(f => f.id == Visited.id).status);
                game.Click("ButtonHome");
                game.Frames(200);
                Assert.Equal("Main", game.scene);
                // Leaving the visit clears the visited data.
                Assert.Null(Visited);
                game.NoExceptions();
            }
        }

        // Every answer is a real call: accept and reject a request, then each asker confirms the answer.
        [Fact]
        public void FriendRequestsAreAcceptedOrRejectedAndTheAnswersConfirmedInTheMail()
        {
            using (Game game = new Game())
            {
                // Three accounts: b and then c each ask global row 1, the first player, so a's
                // mail holds two requests.
                string a = Open(game).user.id.ToString(), b = As(game);
                Ask(game, 1);
                string c = As(game);
                Ask(game, 1);
                As(game, a);
                game.Click("ButtonMail");
                // The request message is looked for as text on the screen.
                Assert.Contains("想成為你的好友", game.host.Show());
                // Accept answers the top request and Reject the one left below it; the asserts
                // that follow show the accepted one was b's.
                game.Click("ButtonAccept");
                game.Click("ButtonReject");
                Assert.DoesNotContain("想成為你的好友", game.host.Show());
                // The list holds only b: the rejected request leaves no entry for c.
                Assert.Equal(FriendData.FriendStatus.kFriend, game.user.listFriend.Single().status);
                Assert.Equal(b, game.user.listFriend.Single().id.ToString());
                Assert.Equal(FriendData.FriendStatus.kFriend, game.user.GetFriendData(int.Parse(b)).status);   // the ranking looks friends up there

                // b gets the acceptance message, and accepting it marks a as a friend on b's side
                // too.
                As(game, b);
                game.Click("ButtonMail");
                Assert.Contains("答應成為你的好友", game.host.Show());
                game.Click("ButtonAccept");
                Assert.Equal(FriendData.FriendStatus.kFriend, game.user.listFriend.Single().status);
                // c gets the rejection message; accepting it drops the pending entry, so c's list
                // is empty and none of the shared friend characters remain on screen.
                As(game, c);
                game.Click("ButtonMail");
                Assert.Contains("拒絕成為你的好友", game.host.Show());
                game.Click("ButtonAccept");
                Assert.Empty(game.user.listFriend);
                Assert.DoesNotContain("好友", game.host.Show());
                game.NoExceptions();
            }
        }

        [Fact]
        public void AFriendOrdersADishThatTheOtherServesForCoinsAndTheDishComesBackAsAGift()
        {
            using (Game game = new Game())
            {
                // Ends on a's device, with a and b friends.
                var (a, b) = Friends(game);
                // Two of book row 3 ordered at b's restaurant make one mission for item 20002,
                // counted in today's friend missions.
                Order(game, 3, 2);
                Assert.Equal(20002, game.user.listFriendMission.Single().itemId);
                Assert.Equal(1, game.user.todayFriendMissionCount);
                game.Click("ButtonHome");
                game.Frames(200);

                As(game, b);
                // Balances are taken on b's account before serving.
                int coins = game.user.coin, exp = game.user.exp;
                game.Click("ButtonFriendMission");
                // The mission card carries the exp that serving pays.
                Assert.Equal(63, game.Top<MissionItem>().rewardExp);
                game.Click("ButtonServe");
                // The coins paid are 1.75 times 90 per dish, truncated to int: 1.75 × 90 × 2 =
                // 315.
                Assert.Equal(coins + (int)(1.75 * 90 * 2), game.user.coin);
                Assert.Equal(exp + 63, game.user.exp);   // the card's exp
                // Serving takes the dishes from b's stock, which the test expects to leave at
                // zero.
                Assert.Equal(0, game.user.GetItemInstanceDataByItemId(20002).amount);
                Assert.Empty(game.user.listFriendMission);

                As(game, a);
                // The served dish reaches a as a gift, matched by b's sender id, and the mission
                // is gone from a's list as well.
                GiftData gift = game.user.listGift.Single(g => g.senderGameUserId.ToString() == b);
                Assert.Equal(20002, gift.giftId);
                Assert.Empty(game.user.listFriendMission);
                game.NoExceptions();
            }
        }

        // A dish the friend does not have cannot be served: the friend refuses, and the one who asked cancels it from the mail.
        [Fact]
        public void AFriendMissionThatCannotBeServedIsRefusedAndCancelledFromTheMail()
        {
            using (Game game = new Game())
            {
                var (a, b) = Friends(game);
                // One of book row 0, so no plus press; b cannot make this dish.
                Order(game, 0, 1);
                game.Click("ButtonHome");
                game.Frames(200);

                As(game, b);
                game.Click("ButtonFriendMission");
                // Serve is disabled on the card rather than failing when pressed.
                Assert.False(game.Top<MissionItem>().buttonServe.interactable);
                // Cancel closes the card and leaves the mission on record as kReject, for the
                // asker to clear.
                game.Click("ButtonCancel");
                Assert.Null(game.Top<MissionItem>());
                Assert.Equal(FriendMissionData.FriendMissionStatus.kReject, game.user.listFriendMission.Single().status);

                As(game, a);
                game.Click("ButtonMail");
                // a's mail shows the cancelled-order message.
                Assert.Contains("餐廳取消訂單", game.host.Show());
                game.Click("ButtonAccept", game.user.listGift.Count);   // the row after the gifts
                // Accepting that row removes the rejected mission from a's list and its message
                // from the mail.
                Assert.Empty(game.user.listFriendMission);
                Assert.DoesNotContain("餐廳取消訂單", game.host.Show());
                game.NoExceptions();
            }
        }

        [Fact]
        public void AMailGiftIsClaimedAndClaimAllTakesTheRest()
        {
            using (Game game = Open(new Game()))
            {
                // A new account starts with gifts in the mail; the first one gives 100 coins.
                int coins = game.user.coin, gifts = game.user.listGift.Count;
                game.Click("ButtonMail");
                game.Click("ButtonAccept");
                Assert.Equal(coins + 100, game.user.coin);
                Assert.Equal(gifts - 1, game.user.listGift.Count);
                int beef = game.user.GetItemInstanceDataByItemId(10001).amount;
                // Claim All takes the rest: 3 of item 10001 and another 100 coins, 200 in all with
                // the first.
                game.Click("ButtonClaimAll");
                Assert.Empty(game.user.listGift);
                Assert.Equal(beef + 3, game.user.GetItemInstanceDataByItemId(10001).amount);
                Assert.Equal(coins + 200, game.user.coin);
                game.NoExceptions();
            }
        }

        // With the fridge nearly full, Claim All leaves the food that does not fit; claiming it opens the storage redirect.
        [Fact]
        public void ClaimAllLeavesWhatDoesNotFitInStorage()
        {
            using (Game game = Open(new Game()))
            {
                // Sets item 10020 to 43 in the server's copy of the user (the iia array, field a);
                // the restart loads it, and the stored id keeps the same account.
                game.server.ChangeUser(game.user.id, u => { foreach (var i in u["iia"].AsArray()) if (i["id"].ToString() == "10020") i["a"] = 43; });
                game.Restart();
                Open(game);
                int coins = game.user.coin;
                game.Click("ButtonMail");
                // Claim All still pays the coins (+200) but leaves the 10001 gift that would not
                // fit.
                game.Click("ButtonClaimAll");
                Assert.Equal(coins + 200, game.user.coin);
                Assert.Equal(10001, game.user.listGift.Single().giftId);
                // A second Claim All with only that food left opens the redirect instead of
                // claiming.
                game.Click("ButtonClaimAll");
                Assert.NotNull(game.Top<PopupRedirect>());
                game.Click("ButtonCancel");
                // Claiming the single gift by hand shows the full-fridge message and keeps the
                // gift.
                game.Click("ButtonAccept");
                Assert.Contains("The Fridge is full", game.host.Show());
                Assert.Single(game.user.listGift);
                game.NoExceptions();
            }
        }

        [Fact]
        public void TheRankingOpensFromLevelFiveRefreshesWhenThePeriodEndsAndVisitsAPlayer()
        {
            using (Game game = Open(new Game()))
            {
                game.Click("ButtonRanking");
                // A new player is below level 5: the press shows the unlock message and opens no
                // page.
                Assert.Contains("等級5解鎖", game.host.Show());
                Assert.Null(game.Top<RankingPage>());
                game.Click("ButtonConfirm");

                // Checked before the restart, so errors from the first session are caught before
                // it.
                game.NoExceptions();
                // Level 5 on the server unlocks the ranking once the app restarts.
                game.server.ChangeUser(game.user.id, u => u["l"] = 5);
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // Weeks are counted in 604800-second blocks from the Unix epoch: with now % 604800
                // = 100000, the offset is 504796, putting server time at 604796 within its block.
                game.server.clockOffset = 604800 - now % 604800 - 4;   // the week ends in 4 seconds
                game.Restart();
                Open(game);
                game.Click("ButtonRanking");
                game.TapThrough();
                string[] rows = UnityEngine.Object.FindObjectsOfType<RankingItem>().Select(r => r.textName.text).ToArray();
                Assert.Equal(new[] { "Rival Bistro", "Dorretra", "Dorretra" }, rows);
                // Ten more seconds move server time 6 seconds past the week's end; after the
                // frames the page has refreshed and shows the next week's time left, 6 days 23:59.
                game.server.clockOffset += 10;
                game.Frames(200);
                Assert.Contains("6 days 23:59", game.host.Show());
                game.Click("ButtonGlobalRankingReward");
                RankingPage page = game.Top<RankingPage>();
                Assert.All(page.listNo1To3RankingRewardItem, r => Assert.Equal(2, r.rewardContent.childCount));   // coins and gems for each of the first three
                // Below the top three, the global rewards come in two bands.
                Assert.Equal(new[] { "4-10", ">11" }, page.rewardContent.GetComponentsInChildren<RankingRewardItem>().Select(r => r.textRank.text));
                game.Click("ButtonBack");
                game.Click("ButtonFriendRankingReward");
                // The friend ranking has one band below the top three, read from the same page
                // after switching tabs.
                Assert.Equal(new[] { ">4" }, page.rewardContent.GetComponentsInChildren<RankingRewardItem>().Select(r => r.textRank.text));
                Assert.Equal(1, page.listNo1To3RankingRewardItem[1].rewardContent.childCount);   // coins for the second
                game.Click("ButtonBack");

                // Visit opens the restaurant of the listed player.
                game.Click("ButtonVisit");
                game.Frames(200);
                Assert.Equal("FriendMain", game.scene);
                Assert.Equal("Rival Bistro", Visited.name);
                game.NoExceptions();
            }
        }

        [Fact]
        public void FacebookFriendsAreInvitedFromTheMarketPage()
        {
            using (Game game = Open(new Game()))
            {
                // The gift count is taken first, so the invite reward can be found as the one new
                // gift.
                int gifts = game.user.listGift.Count;
                game.Click("ButtonTransaction");
                game.TapThrough();
                // The first presses start the sign-in stand-in and bind the account; the tab, rebuilt, shows the invite button.
                for (int i = 0; i < 3 && string.IsNullOrEmpty(game.user.fbId); i++) game.Click("FacebookBtn");
                game.Click("ButtonGlobal");
                game.Click("ButtonFriends");
                game.Click("ButtonInviteFriend");
                // The reward is the last gift added, with reason 3 and amount 50, and the market
                // page stays open.
                GiftData reward = game.user.listGift.Last();
                Assert.Equal(gifts + 1, game.user.listGift.Count);
                Assert.Equal(3, reward.reason);
                Assert.Equal(50, reward.amount);
                Assert.NotNull(game.Top<TransactionPage>());
                game.NoExceptions();
            }
        }

        [Fact]
        public void SignedInTheFriendsPageInvitesOnlyTheFriendsPickedInThePopup()
        {
            using (Game game = Open(new Game()))
            {
                int gifts = game.user.listGift.Count;
                game.Click("ButtonFriends");
                game.TapThrough();
                // The same binding loop as on the market page: at most three presses, stopping
                // once fbId is set.
                for (int i = 0; i < 3 && string.IsNullOrEmpty(game.user.fbId); i++) game.Click("FacebookBtn");
                game.Click("ButtonInviteFriend");
                // The popup lists two Facebook friends.
                Assert.Equal(new[] { "Friend 1000000000000002", "Friend 1000000000000003" },
                    game.Top<FbInviteFriendPopup>().cloneFriendItemList.Select(item => item.friendData.name));
                // When the button is disabled, host.Click returns a message instead of clicking;
                // with no friend picked, Invite is disabled.
                Assert.Equal("InviteButton is not interactable", game.host.Click("InviteButton"));
                game.Click("friendItemPrefab(Clone)", 1);
                // Deselect All undoes the pick, so Invite is disabled again.
                game.Click("DeselectAllButton");
                Assert.Equal("InviteButton is not interactable", game.host.Click("InviteButton"));
                game.Click("friendItemPrefab(Clone)", 1);
                // With one friend picked, the invite adds one gift with reason 3 and closes the
                // popup.
                game.Click("InviteButton");
                Assert.Equal(gifts + 1, game.user.listGift.Count);
                Assert.Equal(3, game.user.listGift.Last().reason);
                Assert.Null(game.Top<FbInviteFriendPopup>());
                game.NoExceptions();
            }
        }
    }
}
