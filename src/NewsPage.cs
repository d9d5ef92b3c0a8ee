/*
 * Shows one news item with a banner image and a "do not show today" toggle. SetContent must be
 * called before the back button or the banner is used, because both read the stored news data.
 * Closing the page saves per-news preferences. A banner click either opens the redirect as an
 * external link or, when it starts with "action:", runs one of a fixed set of in-game actions.
 */
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using System;

public class NewsPage : SubPage {
    public RawImage rawImageBanner;

    private NewsData newsData;
    private bool notShowToday = false;

    protected override void Awake() {
        base.Awake();

        if (rawImageBanner == null) {
            rawImageBanner = transform.Find("ImageBg/RawImageBanner").GetComponent<RawImage>();
        }
    }

    public void SetContent(NewsData data) {
        newsData = data;

        // A blank banner url skips the download. The coroutine runs on this page, so it stops if
        // the page's object is deactivated or destroyed.
        if (data.bannerUrl != string.Empty) {
            StartCoroutine(Singleton<RestaurantRequest>.Instance.LoadImageFromUrlAutoUpdate(rawImageBanner,data.bannerUrl));
        }
    }

    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);
        switch (button.name) {
            case "ButtonBack":
                // Both keys are suffixed with the news id, so each item keeps its own flag. Only
                // the day of the month (1 to 31) is stored next to it, not the month or year.
                PlayerPrefs.SetInt("NewsNotShowToday_"+newsData.id, notShowToday ? 1 : 0);
                PlayerPrefs.SetInt("NewsNotShowTodayDate_" +newsData.id, DateTime.Now.Day);
                PlayerPrefs.Save();
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            default:
                break;
        }
    }

    public void OnValueChanged(Toggle toggle) {
        // Holds the toggle state until the back button writes it to PlayerPrefs.
        notShowToday = toggle.isOn;
    }

    public void OnBannerClick() {
        if (!string.IsNullOrEmpty(newsData.redirectUrl)) {
            if (newsData.redirectUrl.StartsWith("action:")) {
                // Example: "action:lucky_draw" becomes "lucky_draw". An action not listed below
                // does nothing.
                string actionType = newsData.redirectUrl.Replace("action:", string.Empty);
                switch (actionType) {
                    case "play_ads":
                        ((MainScene)mainPage).ShowUnityAds();
                        break;
                    case "lucky_draw":
                        OpenPage(PageManager.pageResourcesPath + "LuckyDrawPage",  PageTransitionAniType.PlayTogether);
                        break;
                    case "payment":
                        PopupPayment popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                        popup.popuptab = PopupPayment.PopupTab.Gem;
                        break;
                    case "app_store":
                        // The rating reward claim is sent with the main page as its callback
                        // before the store link is opened.
                        Singleton<RestaurantRequest>.Instance.CallAPI(RestaurantURL.USER_CLAIM_RATING_REWARD, new System.Collections.Generic.Dictionary<string, string>(), ((MainScene)mainPage), true, true, true);
                        Application.OpenURL(Dorretra.Util.Util.GetAppStoreUrl());
                        break;
                }
            }else {
                Application.OpenURL(newsData.redirectUrl);
            }
        }
    }
}
