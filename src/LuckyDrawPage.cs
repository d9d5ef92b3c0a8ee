/*
 * Shows one lucky-draw entry at a time from the shared lucky-draw list and lets the player page
 * through the list, open its detail web page, or pay for a draw. A draw request first checks the
 * player's balance for the entry's currency, then opens a confirm, notice or top-up popup. Each of
 * those popups reports back through OnPopupButtonClick. A confirmed draw calls the lucky-draw API,
 * and the reply arrives in ProcessRequestCallback, which passes the result to
 * SetLuckyDrawResultData to spawn a reward item. Tutorial step 5 replaces the price with a fixed
 * 50 real coins and finishes the step without calling the API.
 */
using SolneNo.UI_Page;
using System.Collections;
using System.Collections.Generic;
using Dorretra.Network;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class LuckyDrawPage : SolneNo.UI_Page.SubPage, IRequestCallBack
{
    public RawImage rawImageBanner;

    /// <summary>
    /// 獎金類型
    /// </summary>
    public Image imagePriceType;

    /// <summary>
    /// 獎金數量
    /// </summary>
    public Text textPrice;

    /// <summary>
    /// 每個獎項的物件
    /// </summary>
    public GameObject luckyDrawItemGO;

    /// <summary>
    /// 下一個抽蛋
    /// </summary>
    public Button buttonNext;

    /// <summary>
    /// 上一個抽蛋
    /// </summary>
    public Button buttonPrevious;

    /// <summary>
    /// Set in Awake to the main scene's root transform, so reward items are parented there and not
    /// under this page.
    /// </summary>
    private Transform luckyDrawContent;     // 獎品內容寄存(最底層的獎品寄存內容，在 main)

    /// <summary>
    /// Position in listLuckyDraw, from 0 to maxLuckyDraw. It is not the draw's own id, which is
    /// read from the list entry when the API is called.
    /// </summary>
    private int currentLuckyDrawId;         // 當前正在玩的抽蛋

    /// <summary>
    /// Highest valid index, Count - 1, set in Start. It stays 0 when the list is null or empty.
    /// </summary>
    private int maxLuckyDraw;               // 最大的抽蛋數量

    /// <summary>
    /// True only while this page is the one that muted the background music, so a reward click
    /// restores the music only in that case.
    /// </summary>
    private bool playBgm;

    #region 物件生命週期

    protected override void Awake()
    {
        base.Awake();

        // Each lookup runs only when the inspector left the reference empty. A missing child path
        // makes Find return null and GetComponent throw.
        if (rawImageBanner == null)
        {
            rawImageBanner = transform.Find("ImageContentBg/RawImageBanner").GetComponent<RawImage>();
        }

        if (imagePriceType == null)
        {
            imagePriceType = transform.Find("ImageContentBg/HLayoutButton/ButtonDraw/PriceContent/Image").GetComponent<Image>();
        }

        if (textPrice == null)
        {
            textPrice = transform.Find("ImageContentBg/HLayoutButton/ButtonDraw/PriceContent/Text").GetComponent<Text>();
        }

        // Needs mainPage to be a MainScene. With any other page type the cast yields null and the
        // next line throws.
        MainScene _mainScene = mainPage as MainScene;
        luckyDrawContent = _mainScene.gameObject.transform;
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // With no list loaded or an empty list, maxLuckyDraw stays 0 and UpdateContent never runs,
        // so the banner, price and arrows keep their prefab state.
        if (Singleton<GameDataManager>.Instance.listLuckyDraw != null && Singleton<GameDataManager>.Instance.listLuckyDraw.Count > 0)
        {
            maxLuckyDraw = Singleton<GameDataManager>.Instance.listLuckyDraw.Count - 1;
            StartCoroutine(UpdateContent());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

    }
    #endregion

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // Dispatches on the button GameObject's name, so these strings must match the hierarchy.
        // Any other name is ignored after the base handler runs.
        switch (button.name)
        {
            case "ButtonDetail":           // 詳情
                OnDetailButtonClick();
                break;
            case "ButtonDraw":              // 抽蛋
                OnDrawButtonClick();
                break;
            case "ButtonPrevious":          // 上一個
                OnPreviousButtonClick();
                break;
            case "ButtonNext":              // 下一個
                OnNextButtonClick();
                break;
            case "ButtonBack":              // 關閉
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            default:
                break;
        }
    }

    private IEnumerator UpdateContent()
    {
        // All of the work happens before the single yield, so the UI is updated in the same frame
        // that StartCoroutine is called.
        var luckyDrawData = Singleton<GameDataManager>.Instance.listLuckyDraw[currentLuckyDrawId];

        if (luckyDrawData != null)
        {
            // The banner loads in its own coroutine and may arrive after the price and arrows are
            // already updated.
            if (luckyDrawData.bannerUrl != string.Empty)
            {
                StartCoroutine(Singleton<RestaurantRequest>.Instance.LoadImageFromUrlAutoUpdate(this.rawImageBanner, luckyDrawData.bannerUrl, null));
            }

			// During tutorial step 5 the label shows a fixed 50 real coins, matching the fixed
			// cost that OnDrawButtonClick charges in that step.
			if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5)
			{
				textPrice.text = "50";
				Sprite _sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
                if (_sprite != null)
                {
                    this.imagePriceType.sprite = _sprite;
                }
			}
			else
			{
				textPrice.text = luckyDrawData.price.ToString();
				Sprite _sprite = CurrencyData.GetSpriteByType(luckyDrawData.priceType);
				if (_sprite != null)
				{
					this.imagePriceType.sprite = _sprite;
				}
			}
        }

        // Example: with 3 entries maxLuckyDraw is 2, so index 0 shows only Next, index 2 shows
        // only Previous, and index 1 shows both. With one entry both arrows are hidden.
        buttonNext.gameObject.SetActive(currentLuckyDrawId != maxLuckyDraw);
        buttonPrevious.gameObject.SetActive(currentLuckyDrawId != 0);

        yield return 0;
    }
    /// <summary>
    /// 抽蛋詳情按鈕
    /// </summary>
    public void OnDetailButtonClick()
    {
        // Indexes the list directly, so the list must hold at least currentLuckyDrawId + 1
        // entries.
        var _luckyDrawData = Singleton<GameDataManager>.Instance.listLuckyDraw[currentLuckyDrawId];  // 當前抽蛋的數據

        if (_luckyDrawData != null)
        {
            // The url is set after the popup is created. If the loaded popup is not a
            // PopupWebview, the cast gives null.
            var popupWebview = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupWebview", 0.3f, PopupPage.PopupTag.Normal) as PopupWebview;
            popupWebview.url = _luckyDrawData.detailUrl;    // 網頁中列出詳細數據
        }
    }
    
    /// <summary>
    /// 開始抽蛋
    /// </summary>
    public void OnDrawButtonClick()
    {
		// The scripted draw runs only when tutorial step 5 is at sub-step 8. It advances the
		// tutorial as soon as the popup opens, before the player answers.
		if (Singleton<TutorialManager>.Instance.IsTutorial() && (Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep() == 8))
        {
			// 抽蛋教學
			var popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
            popupYesNo.title = "抽蛋消耗";
            popupYesNo.price = 50;
            popupYesNo.priceType = CurrencyData.Type.kRealCoin;
            // The shown remaining balance is realCoin - 50 even when the player holds less than
            // 50.
            popupYesNo.SetCurrencyMessage(Singleton<GameDataManager>.Instance.userData.realCoin, Singleton<GameDataManager>.Instance.userData.realCoin - 50);
			popupYesNo.popupResultButton = OnPopupButtonClick;

			Singleton<TutorialManager>.Instance.TutorialNext();
        }
		else
        {
			var luckyDrawData = Singleton<GameDataManager>.Instance.listLuckyDraw[currentLuckyDrawId];  // 當前抽蛋的數據

			if (luckyDrawData != null)
				{
				UserData userData = Singleton<GameDataManager>.Instance.userData;
				// Price types outside the switch leave this at 0. Such a draw passes the check
				// below only if its price is 0 or less.
				int currentCurrency = 0;

				switch (luckyDrawData.priceType)
				{
					case CurrencyData.Type.kCoin:
						currentCurrency = userData.coin;
						break;
					case CurrencyData.Type.kRealCoin:
						currentCurrency = userData.realCoin;
						break;
					case CurrencyData.Type.kCoupon1:
						currentCurrency = userData.coupon1;
						break;
					case CurrencyData.Type.kCoupon2:
						currentCurrency = userData.coupon2;
						break;
					case CurrencyData.Type.kCoupon3:
						currentCurrency = userData.coupon3;
						break;
					default:
						break;
				}

				// Example: 120 coins against a price of 100 opens the confirm popup showing 120
				// before and 20 after. Nothing is deducted here.
				if (currentCurrency >= luckyDrawData.price)
				{
					var popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
					popupYesNo.title = "抽蛋消耗";
					popupYesNo.price = luckyDrawData.price;
					popupYesNo.priceType = luckyDrawData.priceType;
					popupYesNo.SetCurrencyMessage(currentCurrency, currentCurrency - luckyDrawData.price);
					popupYesNo.popupResultButton = OnPopupButtonClick;
				}
				else if (luckyDrawData.priceType != CurrencyData.Type.kCoin && luckyDrawData.priceType != CurrencyData.Type.kRealCoin)
				{
					var popupConfirmMessage = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
					popupConfirmMessage.title = string.Format(SolneNo.Localization.Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(luckyDrawData.priceType));
					popupConfirmMessage.message = string.Empty;
				}
				else
				{
					var popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
					popupRedirect.title = string.Format(SolneNo.Localization.Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(luckyDrawData.priceType));
					popupRedirect.message = string.Empty;
					popupRedirect.redirectTextChinese = "前往儲值";
					popupRedirect.redirectTextEnglish = "Get more";
					// kRealCoin maps to "payment_gem" and kCoin to "payment_coin".
					// OnPopupButtonClick reads these substrings to pick the payment tab.
					popupRedirect.redirectPage = luckyDrawData.priceType == CurrencyData.Type.kRealCoin ? "payment_gem" : "payment_coin";
					popupRedirect.popupResultButton = OnPopupButtonClick;
				}
			}
    	}
    }
    
	/// <summary>
	/// 抽蛋消耗遊戲幣，選取後再行觸發
	/// </summary>
	public void OnPopupButtonClick(PopupPage popup, Button button)
	{
		// Exact type comparison, so a popup subclass of PopupYesNo would not match either branch.
		if (popup.GetType() == typeof(PopupYesNo))
		{
			if (button.name == "ButtonConfirm")
			{
				// 抽蛋教學
				if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 5)
				{
					Singleton<TutorialManager>.Instance.TutorialNext();
					Singleton<TutorialManager>.Instance.FinishTutorialStep(5);
				}
				else
				{
					var parameters = new Dictionary<string, string>();
					var _url = "https://restaurant.example/api/user/lucky-draw";

					// Sends the entry's server id, not the list index.
					parameters.Add("id", Singleton<GameDataManager>.Instance.listLuckyDraw[currentLuckyDrawId].id.ToString());

					// 抽蛋API
					Singleton<RestaurantRequest>.Instance.CallAPI(_url, parameters, this, true, true, true);
				}
			}
		}
		else if (popup.GetType() == typeof(PopupRedirect))
		{
			var popupRedirect = popup as PopupRedirect;

			if (button.name == "ButtonRedirect")
			{
				// Example: "payment_gem" contains both "payment" and "gem", so the Gem tab opens.
				// "payment_coin" opens the Coin tab.
				if (popupRedirect.redirectPage.Contains("payment"))
				{
					var popupPayment = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
					popupPayment.popuptab = popupRedirect.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
				}
			}
		}
	}

    /// <summary>
    /// 切換抽蛋
    /// </summary>
    public void OnPreviousButtonClick()
    {
        // Example: index 3 becomes 2, and indexes 1 and 0 both become 0.
        currentLuckyDrawId = currentLuckyDrawId - 1 <= 0 ? 0 : currentLuckyDrawId - 1;

        StartCoroutine(UpdateContent());
    }
    
	/// <summary>
    /// 切換抽蛋
    /// </summary>
    public void OnNextButtonClick()
    {
        // Clamps at maxLuckyDraw; when the list is empty the index would then be out of range.
        currentLuckyDrawId = currentLuckyDrawId + 1 >= maxLuckyDraw ? maxLuckyDraw : currentLuckyDrawId + 1;

        StartCoroutine(UpdateContent());
    }
    
	#region override callback
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		// Matches on the exact request url, so this string must equal the one used in
		// OnPopupButtonClick.
		switch (request.url)
		{
			case "https://restaurant.example/api/user/lucky-draw":
				// A result item is built only when error_code is 0 and data is present. Any other
				// reply is dropped without a message.
				if ((jsonNode["error_code"].AsInt == 0) && (jsonNode["data"] != null))
				{
					var luckyDrawResult = new LuckyDrawResultData(jsonNode["data"]["draw_result"]);
					SetLuckyDrawResultData(luckyDrawResult);
				}
				break;
			default:
				break;
		}
		// Every path, including unknown urls and failed replies, lets the request queue continue.
		return RequestCallbackResult.Continue;
	}
	#endregion

	/// <summary>
	/// 抽蛋結果（類似 item 的 after init）
	/// </summary>
    public void SetLuckyDrawResultData(LuckyDrawResultData resultData)
    {
        // 暫時不清除舊的數據，先疊加上去，先由使用者 click 來消除
        var luckyDrawItem = Instantiate(luckyDrawItemGO).GetComponent<LuckyDrawItem>();       // 單品內容
        // Passing false keeps the prefab's local layout under the new parent instead of its world
        // position. Earlier results are not removed, so items stack until the player clicks each
        // one.
        luckyDrawItem.transform.SetParent(luckyDrawContent, false);
        luckyDrawItem.SetReward(resultData);
        luckyDrawItem.callback = OnLuckyDrawItemButtonClick;

        // Mutes only if the music is playing. If it was already muted, playBgm stays false and a
        // later click leaves the mute alone.
        if (!RestaurantAudio.Instance.isBgmMuted)
        {
            RestaurantAudio.Instance.isBgmMuted = true;
            playBgm = true;
        }
    }

    public void OnLuckyDrawItemButtonClick(LuckyDrawItem luckyDrawItem)
    {
        // During a tutorial, clicks count only at step 11, which closes this page and shows the
        // next tutorial. The music mute is not restored on this path.
        if (Singleton<TutorialManager>.Instance.IsTutorial())
        {
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 11)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                ClosePage(PageTransitionAniType.PlayTogether);
                Singleton<TutorialManager>.Instance.ShowTutorial();

                Destroy(luckyDrawItem.gameObject);
            }
        }
        else
        {
            // Unmutes only what SetLuckyDrawResultData muted, then clears the flag so later clicks
            // don't unmute again.
            if (playBgm)
            {
                RestaurantAudio.Instance.isBgmMuted = false;
                playBgm = false;
            }

            Destroy(luckyDrawItem.gameObject);
        }
    }
}
