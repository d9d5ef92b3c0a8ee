/*
 * Drives a daily prize wheel. The wheel's icons and spin buttons are filled from the user data
 * held by GameDataManager, and a spin request goes to the server. The reward id the server returns
 * turns the wheel to the matching icon and then announces the prize. A spin is free while
 * dailyLuckyDrawNum is 0; otherwise it costs that many realCoin, and the balance is checked before
 * either a confirm popup or a top-up redirect opens. ProcessRequestCallback feeds Rotate, and
 * Rotate's tween completion shows the result and refreshes the buttons.
 */
using DG.Tweening;
using Dorretra.Config;
using Dorretra.Network;
using SolneNo.Localization;
using SolneNo.UI_Page;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyLuckyDrawPage : SubPage, IRequestCallBack
{
    [SerializeField]
    public Transform wheelBorder_1;
    [SerializeField]
    public Transform wheelBorder_2;
    [SerializeField]
    public Transform wheel;
    [SerializeField]
    public List<RewardItem> listItemIcon;
    [SerializeField]
    public Text textFreeSpinTimes;
    [SerializeField]
    public Button buttonFreeSpin;
    [SerializeField]
    public Button buttonSpin;
    [SerializeField]
    public Text textPrice;

    /// <summary>
    /// Seconds since wheelBorder_2 last toggled; Update resets it to 0 after each 1 s toggle.
    /// </summary>
    private float countTime;
    /// <summary>
    /// Reward id from the last server result; -1 until a result arrives.
    /// </summary>
    private int resultId = -1;

    protected override void Awake()
    {
        base.Awake();

        if (wheelBorder_1 == null)
        {
            wheelBorder_1 = transform.Find("WheelContent/ImageWheelBorder_1");
        }

        if (wheelBorder_2 == null)
        {
            wheelBorder_2 = transform.Find("WheelContent/ImageWheelBorder_2");
        }

        if (wheel == null)
        {
            wheel = transform.Find("WheelContent/ImageWheel");
        }

        if (textFreeSpinTimes == null)
        {
            textFreeSpinTimes = transform.Find("ImageMessageBg/TextFreeSpinTimes").GetComponent<Text>();
        }

        if (buttonFreeSpin == null)
        {
            buttonFreeSpin = transform.Find("ButtonFreeSpin").GetComponent<Button>();
        }

        if (buttonSpin == null)
        {
            buttonSpin = transform.Find("ButtonSpin").GetComponent<Button>();
        }

        if (textPrice == null)
        {
            textPrice = transform.Find("ButtonSpin/PriceContent/Text").GetComponent<Text>();
        }
    }

    protected override void Start()
    {
        base.Start();

        // The wheel is only filled when the user data already holds the draw list.
        if (Singleton<GameDataManager>.Instance.userData.listDailyLuckyDraw != null)
        {
            StartCoroutine(UpdateContent());
        }
    }

    protected override void Update()
    {
        base.Update();

        // Toggling every second makes the second border blink, one full on/off cycle every 2 s.
        countTime += Time.deltaTime;
        if (countTime >= 1.0f)
        {
            wheelBorder_2.gameObject.SetActive(!wheelBorder_2.gameObject.activeSelf);
            countTime = 0.0f;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonFreeSpin":
            case "ButtonSpin":
                OnSpinButtonClick();
                break;

            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;

            default:
                break;
        }
    }

    IEnumerator UpdateContent(bool updateWithoutItemIcon = false)
    {
        // Entry i of the draw list is written into icon i, so listItemIcon needs at least as many
        // entries as the list, and its order is the slot order Rotate turns to.
        if (!updateWithoutItemIcon)
        {
            for (int i = 0; i < Singleton<GameDataManager>.Instance.userData.listDailyLuckyDraw.Count; i++)
            {
                DailyLuckyDrawData d = Singleton<GameDataManager>.Instance.userData.listDailyLuckyDraw[i];
                RewardData rewardData = new RewardData(d.rewardType, d.itemId, d.amount);

                RewardItem rewardItem = listItemIcon[i];
                rewardItem.id = d.id;
                rewardItem.rewardData = rewardData;
                rewardItem.SetAmount(d.amount);
            }
        }

        int dailyLuckyDrawNum = Singleton<GameDataManager>.Instance.userData.dailyLuckyDrawNum;
        // With dailyLuckyDrawNum 0 only the free button shows and the free count reads 1. With 2,
        // only the paid button shows, priced 2, and the free count reads 0.
        buttonFreeSpin.gameObject.SetActive(dailyLuckyDrawNum == 0);
        buttonSpin.gameObject.SetActive(dailyLuckyDrawNum > 0);
        textPrice.text = dailyLuckyDrawNum.ToString();
        textFreeSpinTimes.text = dailyLuckyDrawNum == 0 ? "1" : "0";

        yield return 0;
    }

    public void OnSpinButtonClick()
    {
        // A non-zero count means the spin is paid, priced at the count itself in realCoin.
        if (Singleton<GameDataManager>.Instance.userData.dailyLuckyDrawNum > 0)
        {
            int price = Singleton<GameDataManager>.Instance.userData.dailyLuckyDrawNum;
            int currency = Singleton<GameDataManager>.Instance.userData.realCoin;
            // With enough coins a yes/no popup opens, showing the balance before and after: 10
            // coins at price 2 shows 10 and 8. Otherwise a redirect popup offers the payment page.
            if (currency >= price)
            {
                PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                popupYesNo.title = "轉盤消耗";
                popupYesNo.price = price;
                popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                popupYesNo.SetCurrencyMessage(currency, currency - price);
                popupYesNo.popupResultButton = OnPopupButtonClick;
            }
            else
            {
                PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                popupRedirect.message = string.Empty;
                popupRedirect.redirectTextChinese = "前往儲值";
                popupRedirect.redirectTextEnglish = "Get more";
                popupRedirect.redirectPage = "payment_gem";
                popupRedirect.popupResultButton = OnPopupButtonClick;
            }
        }
        else
        {
            // A free spin goes straight to the server with no confirmation popup.
            ConfirmSpin();
        }
    }

    /// <summary>
    /// Handles both popups opened by OnSpinButtonClick, telling them apart by their exact runtime
    /// type.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo))
        {
            if (button.name == "ButtonConfirm")
            {
                ConfirmSpin();
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupYesNo = popup as PopupRedirect;
            // The redirect target set earlier is payment_gem, so this opens the payment popup on
            // its Gem tab, with the DoesNotGetDestroy tag.
            if (button.name == "ButtonRedirect" && popupYesNo.redirectPage.Contains("payment"))
            {
                PopupPayment popupPayment = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                popupPayment.popuptab = popupYesNo.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
            }
        }
    }

    private void Rotate(int _resultId)
    {
        resultId = _resultId;
        // The server returns a reward id rather than a slot, so the icon with that id is looked up
        // and its list index becomes the slot. An unknown id gives index -1, and no spin happens.
        RewardItem result = listItemIcon.Find((i) => { return i.id == _resultId; });
        int resultIndex = listItemIcon.IndexOf(result);
        if (resultIndex != -1)
        {
            // Both buttons stay disabled until OnRotateComplete, so no second request can start
            // mid-spin.
            buttonFreeSpin.interactable = buttonSpin.interactable = false;
            // Three full turns plus 36 degrees per slot: slot 0 ends at 1080 and slot 4 at 1224
            // (1080 + 144), so ten slots fill a circle.
            float resultAngle = 1080.0f + resultIndex * 36.0f;
            // FastBeyond360 lets the 3 s tween travel the full 1080+ degrees instead of taking the
            // shortest path to the equivalent angle.
            wheel.DORotate(new Vector3(0.0f, 0.0f, resultAngle), 3.0f, RotateMode.FastBeyond360).OnComplete(OnRotateComplete);
        }
    }

    private void OnRotateComplete()
    {
        buttonFreeSpin.interactable = buttonSpin.interactable = true;

        if (resultId != -1)
        {
            RewardItem result = listItemIcon.Find((i) => { return i.id == resultId; });
            RewardData rewardData = result.rewardData;
            string resultString = string.Empty;
            // The prize name comes from the currency type name or from a GameDataManager lookup by
            // id, depending on the reward type; any other type leaves the name empty.
            switch (rewardData.type)
            {
                case RewardData.RewardType.kCurrency:
                    resultString = CurrencyData.GetNameByType((CurrencyData.Type)rewardData.id);
                    break;

                case RewardData.RewardType.kItem:
                    resultString = Singleton<GameDataManager>.Instance.GetItemDataById(rewardData.id).name;
                    break;

                case RewardData.RewardType.kStaff:
                    resultString = Singleton<GameDataManager>.Instance.GetStaffDataById(rewardData.id).name;
                    break;

                case RewardData.RewardType.kCloth:
                    resultString = Singleton<GameDataManager>.Instance.GetClothDataById(rewardData.id).name;
                    break;
            }

            // The popup prefab path comes from config, and the title combines the prize name with
            // its amount after an x.
            ConfirmMessagePopupPage popupMessage = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
            popupMessage.title = "恭喜你已獲得[" + resultString + "]x" + rewardData.amount;
            popupMessage.message = string.Empty;
        }

        // Passing true refreshes only the buttons and counters; the icons keep their current data.
        StartCoroutine(UpdateContent(true));
    }

    public void ConfirmSpin()
    {
        // The request carries no parameters; the result comes back through ProcessRequestCallback
        // because this page is passed as the callback target.
        Dictionary<string, string> param = new Dictionary<string, string>();
        string apiStr = "https://game.example/api/user/daily-lucky-draw";
        Singleton<RestaurantRequest>.Instance.CallAPI(apiStr, param, this, true, true, true);
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        // Responses are matched by URL; only a zero error_code that comes with a draw_result
        // starts the spin, and other responses are ignored.
        switch (request.url)
        {
            case "https://game.example/api/user/daily-lucky-draw":
                if (jsonNode["error_code"].AsInt == 0)
                {
                    if (jsonNode["data"]["draw_result"] != null)
                    {
                        Rotate(jsonNode["data"]["draw_result"].AsInt);
                    }
                }
                break;
        }

        // Continue is returned for every response, whatever its outcome.
        return RequestCallbackResult.Continue;
    }
}
