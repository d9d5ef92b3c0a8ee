/*
 * Runs the main game screen: it wires up the map and input controllers, keeps the header counters
 * (level, experience bar, coin, real coin, three coupon kinds and the badge counts) in step with
 * the user's data, routes bottom-bar and side-button clicks to sub-pages, and handles the server
 * responses for the requests it sends. User data reaches the screen through OnUserDataUpdate,
 * which is fed by the broadcast event subscribed in Awake, by Start when data is already cached,
 * and by ProcessRequestCallback after purchases change balances locally. Start either uses cached
 * data or begins a Login → Create → Login request chain. It then opens news popups one by one, and
 * once the last news entry is reached it continues with daily-login popups, chained through
 * OnSubPageDestroy. Fields such as the current* counters, the start*Pos positions and _tempPopup
 * carry state from the action that triggers something to the later data update or popup answer
 * that completes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Facebook.Unity;
using DG.Tweening;
using SimpleJSON;
using Dorretra.Config;
using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using SolneNo.Audio;

/// <summary>
/// Acts both as the root page that hosts sub-pages and popups, and as the request callback target:
/// every CallAPI call in this class passes itself, so all those responses come back through
/// ProcessRequestCallback.
/// </summary>
public class MainScene : MainPage, IRequestCallBack
{
    #region variables
    /// <summary>
    /// Created at runtime in Awake when not assigned in the Inspector; Awake then also gives it a
    /// back-reference to this scene.
    /// </summary>
    public MapController mapController;
    /// <summary>
    /// Also created in Awake when missing; Start hands it to the edit button, and
    /// PlayUnlockCarMission toggles its forceStopCheck flag.
    /// </summary>
    public InputController inputController;
    /// <summary>
    /// Canvas size used to turn viewport coordinates (0..1) into anchored positions for the edit
    /// button, collect items and emoji items.
    /// </summary>
    public RectTransform rtCanvas;
    public RectTransform rtBottom;
    public RectTransform rtEditMode;
    public EditButton editButton;
    /// <summary>
    /// Dim layer shown while any sub-page is open: OpenPage turns it on, and OnSubPageDestroy turns
    /// it off once subPageList is empty.
    /// </summary>
    public Image dimBg;
    public Button buttonFriendMission;
    public Button buttonEndEditMode;
    public GameObject buttonAdsObj;
    public Text textFriendMissionCount;
    public Text textMailCount;
    public Text textDailyMissionCount;
    public Text textAchievementCount;
    public Text textLv;
    public Transform collectItemContainer;
    public Transform emojiItemContainer;
    public Transform uiEffectContainer;
    public Transform skillContainer;
    /// <summary>
    /// Each active staff skill icon built in UpdateStaffSkillContent registers with this tooltip.
    /// </summary>
    public StaffSkillDescTooltip staffSkillDescTootip;
    public ItemDataTooltip itemDataTooltip;
    public UIRollingCounter rcCoin;
    public UIRollingCounter rcRealCoin;
    public UIRollingCounter rcCoupon1;
    public UIRollingCounter rcCoupon2;
    public UIRollingCounter rcCoupon3;
    public CountingScrollbar csExp;
    public CountingScrollbar csFridge;
    public CountingScrollbar csInventory;
    public Image imageCoin;
    public Image imageRealCoin;
    public Image imageExp;
    public Image imageCoupon1;
    public Image imageCoupon2;
    public Image imageCoupon3;
    public Image imageBubbleFurniture;
    public Text textFridgeSize;
    public Text textInventorySize;
    public UIRollingCounter rcFridgeCount;
    public UIRollingCounter rcInventoryCount;
    /// <summary>
    /// Played with the "play" state while any friend-mission request is pending, and with "stop"
    /// otherwise.
    /// </summary>
    public Animator friendMissionAnimator;
    public Animator mailAnimator;
    /// <summary>
    /// Scaled up to full size while the end-edit button is not interactable, and down to zero when
    /// it becomes interactable again.
    /// </summary>
    public RectTransform rtCannotEditEnd;
    /// <summary>
    /// Template object cloned for every flying currency or item effect; each clone destroys itself
    /// when its tween sequence completes.
    /// </summary>
    public GameObject uiEffectItem;
    /// <summary>
    /// Prefab instantiated once per active staff skill when the skill bar is rebuilt.
    /// </summary>
    public GameObject iconBase;

    /// <summary>
    /// Both callbacks are pointed at OnAnimationCallback in Start, so their animation events play
    /// the sound whose name they pass.
    /// </summary>
    public AnimationCallback tramAnimationCallback;
    public AnimationCallback taxiAnimationCallback;

    /// <summary>
    /// Remembers the NPC-mission or hire-staff popup whose answer is still waiting on the server,
    /// so the response handler can fade it out and a following PopupYesNo answer can tell which
    /// request it confirms.
    /// </summary>
    private PopupPage _tempPopup;

    [HideInInspector]
    public float coinDealyTime;
    [HideInInspector]
    public float realCoinDealyTime;
    [HideInInspector]
    public float coupon1DealyTime;
    [HideInInspector]
    public float coupon2DealyTime;
    [HideInInspector]
    public float coupon3DealyTime;
    [HideInInspector]
    public float expDelayTime;

    /// <summary>
    /// A value of -1 marks a counter that has not been shown yet; the first OnUserDataUpdate writes
    /// the number directly, and later ones roll it from the old value to the new one.
    /// </summary>
    private int currentCoin = -1;
    private int currentRealCoin = -1;
    private int currentLevel = -1;
    private int currentCoupon1 = -1;
    private int currentCoupon2 = -1;
    private int currentCoupon3 = -1;

    [HideInInspector]
    public Vector3 startCoinPos = Vector3.zero;
    [HideInInspector]
    public Vector3 startRealCoinPos = Vector3.zero;
    [HideInInspector]
    public Vector3 startExpPos = Vector3.zero;
    [HideInInspector]
    public Vector3 startCoupon1Pos = Vector3.zero;
    [HideInInspector]
    public Vector3 startCoupon2Pos = Vector3.zero;
    [HideInInspector]
    public Vector3 startCoupon3Pos = Vector3.zero;
    [HideInInspector]
    public int tempExp = -1;
    /// <summary>
    /// Direction of the bobbing motion shared by all collect items; Update flips it at the ends of
    /// the 0..0.5 range.
    /// </summary>
    private bool collectItemMoveUp = true;
    /// <summary>
    /// Bobbing timer that swings between 0 and 0.5 seconds; SetCollectItemPosition multiplies it by
    /// 6, giving a vertical offset of 0 to 3 world units.
    /// </summary>
    private float deltaTime = 0f;
    /// <summary>
    /// Cursors into the news list and the daily-login list. Each one moves forward by one entry per
    /// call, whether that entry was shown or skipped, and is not reset anywhere in this class.
    /// </summary>
    private int newsIndex = 0;
    private int dailyLoginIndex = 0;

    /// <summary>
    /// Active staff skills from the last rebuild, keyed by skill id; UpdateStaffSkillContent
    /// compares against it so icons are rebuilt only when the set of ids changes.
    /// </summary>
    private Dictionary<int, StaffSkillData> _dicSkill = new Dictionary<int, StaffSkillData>();
    #endregion variables

    #region unity methods
    protected override void Awake()
    {
        base.Awake();

        // Asks Unity for 60 frames per second; Update's bobbing timer and the tweens use real
        // time, so they are not tied to this rate.
        Application.targetFrameRate = 60;

        // Static event subscription; OnDestroy removes it so a destroyed scene does not keep
        // receiving user-data updates.
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;

        // A MapController added here has no Inspector references, and it needs mainScene set
        // before it can call back into this page.
        if (mapController == null) {
            mapController = gameObject.AddComponent<MapController>();
            mapController.mainScene = this;
        }
        if (inputController == null) {
            inputController = gameObject.AddComponent<InputController>();
        }

        // NPC data is initialised here in Awake, before Start's map setup.
        Singleton<GameDataManager>.Instance.InitNpcData();

        // Subscribed before Init so the handler runs when initialisation succeeds; OnInitSuccess
        // then logs out any session that is still open.
        FacebookControllerEvent.onInitSuccess += OnInitSuccess;

        // SDK debug output follows the build type.
        Singleton<FacebookController>.Instance.debug = Debug.isDebugBuild;
        // Guards against initialising the SDK a second time when the scene is loaded again.
        if (!Singleton<FacebookController>.Instance.IsInitialized) {
            Singleton<FacebookController>.Instance.Init();
        }

        RestaurantAudio.Instance.PlayBgm("in_game_bgm2", 0.5f);
    }

    protected override void Start()
    {
        base.Start();

        // Each of the following fallbacks looks its reference up by hierarchy path only when the
        // Inspector left it empty. Because GetComponent is called on the result of Find, renaming
        // or moving one of these objects in the prefab causes a NullReferenceException here.
        if (rtBottom == null) {
            rtBottom = transform.Find("PageContent/PanelBottomButton").GetComponent<RectTransform>();
        }
        if (rtEditMode == null) {
            rtEditMode = transform.Find("PageContent/PanelEditMode").GetComponent<RectTransform>();
        }
        if (rtCanvas == null) {
            Canvas canvas = transform.GetComponentInParent<Canvas>();
            if (canvas != null) {
                rtCanvas = canvas.GetComponent<RectTransform>();
            }
        }
        if (editButton == null) {
            editButton = transform.Find("PageContent/EditButton").GetComponent<EditButton>();
        }
        if (dimBg == null) {
            // The dim background is the Image on subPageParent, the container inherited from the
            // base page.
            dimBg = subPageParent.GetComponent<Image>();
        }
        if (buttonFriendMission == null) {
            buttonFriendMission = transform.Find("PageContent/VLayoutRightButton/ButtonFriendMission").GetComponent<Button>();
        }
        if (textFriendMissionCount == null) {
            textFriendMissionCount = buttonFriendMission.transform.Find("Image/Text").GetComponent<Text>();
        }
        if (buttonEndEditMode == null) {
            buttonEndEditMode = transform.Find("PageContent/PanelEditMode/HLayoutRightButton/ButtonEndEditMode").GetComponent<Button>();
        }
        if (rtCannotEditEnd == null) {
            rtCannotEditEnd = transform.Find("PageContent/PanelEditMode/HLayoutRightButton/ButtonEndEditMode/ImageCannotEditEnd").GetComponent<RectTransform>();
        }
        if (textMailCount == null) {
            textMailCount = transform.Find("PageContent/VLayoutRightButton/ButtonMail/Image/Text").GetComponent<Text>();
        }
        if (textLv == null) {
            textLv = transform.Find("PanelUserDetail/ScrollbarExp/TextLevel").GetComponent<Text>();
        }
        if (collectItemContainer == null) {
            collectItemContainer = transform.Find("CollectItemContainer");
        }
        if (emojiItemContainer == null) {
            emojiItemContainer = transform.Find("EmojiItemContainer");
        }
        if (uiEffectContainer == null) {
            uiEffectContainer = transform.Find("UIEffectContainer");
        }
        if (rcCoin == null) {
            rcCoin = transform.Find("PanelUserDetail/ImageCoinBg/Text").GetComponent<UIRollingCounter>();
        }
        if (rcRealCoin == null) {
            rcRealCoin = transform.Find("PanelUserDetail/ImageDiamondBg/Text").GetComponent<UIRollingCounter>();
        }
        if (rcCoupon1 == null) {
            rcCoupon1 = transform.Find("PanelUserDetail/ImageCoupon1/Text").GetComponent<UIRollingCounter>();
        }
        if (rcCoupon2 == null) {
            rcCoupon2 = transform.Find("PanelUserDetail/ImageCoupon2/Text").GetComponent<UIRollingCounter>();
        }
        if (rcCoupon3 == null) {
            rcCoupon3 = transform.Find("PanelUserDetail/ImageCoupon3/Text").GetComponent<UIRollingCounter>();
        }
        if (csExp == null) {
            csExp = transform.Find("PanelUserDetail/ScrollbarExp").GetComponent<CountingScrollbar>();
        }
        if (csFridge == null) {
            csFridge = transform.Find("ScrollbarFridge").GetComponent<CountingScrollbar>();
        }
        if (csInventory == null) {
            csInventory = transform.Find("ScrollbarInventory").GetComponent<CountingScrollbar>();
        }
        if (friendMissionAnimator == null) {
            friendMissionAnimator = transform.Find("PageContent/VLayoutRightButton/ButtonFriendMission/btnFrdMission").GetComponent<Animator>();
        }
        if (mailAnimator == null) {
            mailAnimator = transform.Find("PageContent/VLayoutRightButton/ButtonMail/btnMail").GetComponent<Animator>();
        }
        if (imageCoin == null) {
            imageCoin = transform.Find("PanelUserDetail/ImageCoinBg/ImageCoin").GetComponent<Image>();
        }
        if (imageRealCoin == null) {
            imageRealCoin = transform.Find("PanelUserDetail/ImageDiamondBg/ImageDiamond").GetComponent<Image>();
        }
        if (imageExp == null) {
            imageExp = transform.Find("PanelUserDetail/ScrollbarExp/ImageExp").GetComponent<Image>();
        }
        if (imageCoupon1 == null) {
            imageCoupon1 = transform.Find("PanelUserDetail/ImageCoupon1").GetComponent<Image>();
        }
        if (imageCoupon2 == null) {
            imageCoupon2 = transform.Find("PanelUserDetail/ImageCoupon2").GetComponent<Image>();
        }
        if (imageCoupon3 == null) {
            imageCoupon3 = transform.Find("PanelUserDetail/ImageCoupon3").GetComponent<Image>();
        }
        if (imageBubbleFurniture == null) {
            imageBubbleFurniture = transform.Find("PageContent/PanelBottomButton/HLayoutLeftButton/ButtonFurniture/ImageBubble").GetComponent<Image>();
        }
        if (textFridgeSize == null) {
            textFridgeSize = transform.Find("ScrollbarFridge/TextLayoutGroup/TextFridgeSize").GetComponent<Text>();
        }
        if (textInventorySize == null) {
            textInventorySize = transform.Find("ScrollbarInventory/TextLayoutGroup/TextInventorySize").GetComponent<Text>();
        }
        if (rcFridgeCount == null) {
            rcFridgeCount = transform.Find("ScrollbarFridge/TextLayoutGroup/TextFridgeCount").GetComponent<UIRollingCounter>();
        }
        if (rcInventoryCount == null) {
            rcInventoryCount = transform.Find("ScrollbarInventory/TextLayoutGroup/TextInventoryCount").GetComponent<UIRollingCounter>();
        }
        if (uiEffectItem == null) {
            uiEffectItem = transform.Find("UIEffectItem").gameObject;
        }

        // Looked up by name across the whole scene, so an object named "tram" (and one named "car"
        // below) must exist when the scene starts.
        if (tramAnimationCallback == null) {
            tramAnimationCallback = GameObject.Find("tram").GetComponent<AnimationCallback>();
        }
        // Assigned whether the reference came from the Inspector or from the lookup, so both
        // vehicles route their animation sounds through OnAnimationCallback.
        tramAnimationCallback.eventCallback = OnAnimationCallback;
        if (taxiAnimationCallback == null) {
            taxiAnimationCallback = GameObject.Find("car").GetComponent<AnimationCallback>();
        }
        taxiAnimationCallback.eventCallback = OnAnimationCallback;

        // The edit button stays hidden until map editing calls SetEditButtonActive, and the dim
        // layer stays off until a page opens.
        editButton.inputController = inputController;
        editButton.gameObject.SetActive(false);
        dimBg.enabled = false;

        // With cached user data the map and header are built at once. Otherwise a login request is
        // sent, and ProcessRequestCallback sets up the map when the response arrives.
        if (Singleton<GameDataManager>.Instance.userData != null) {
            mapController.Setup(Singleton<GameDataManager>.Instance.userData);
            OnUserDataUpdate(Singleton<GameDataManager>.Instance.userData);
        } else {
            Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.LoginApi, new Dictionary<string, string>(), this);
        }

        // A news entry counts as pending unless its "not show today" flag is 1 and its stored day
        // equals today. Only DateTime.Now.Day, the day of the month, is compared: a flag saved on
        // the 14th still hides the entry on the 14th and shows it again on the 15th.
        bool hasNews = false;
        foreach (var item in Singleton<GameDataManager>.Instance.listNews) {
            int notShowTodayDate = PlayerPrefs.GetInt("NewsNotShowTodayDate_" + item.id.ToString());
            int notShowToday = PlayerPrefs.GetInt("NewsNotShowToday_" + item.id.ToString());
            if (notShowTodayDate != DateTime.Now.Day || notShowToday != 1) {
                hasNews = true;
                break;
            }
        }
        bool hasDailyLogin = false;
        // This reads userData directly. If the login request in the else branch above is still
        // pending, userData may be null, and then no daily login is shown here.
        if (Singleton<GameDataManager>.Instance.userData != null) {
            foreach (var item in Singleton<GameDataManager>.Instance.userData.listDailyLogin) {
                if (item.show) {
                    int notShowTodayDate = PlayerPrefs.GetInt("DailyLoginNotShowTodayDate_" + item.id.ToString());
                    int notShowToday = PlayerPrefs.GetInt("DailyLoginNotShowToday_" + item.id.ToString());
                    if (notShowTodayDate != DateTime.Now.Day || notShowToday != 1) {
                        hasDailyLogin = true;
                        break;
                    }
                }
            }
        }

        // Only one startup flow begins here. A running tutorial takes priority over news, and news
        // takes priority over daily login; daily-login popups are reached after news through
        // OnSubPageDestroy once showedNews becomes true.
        if (Singleton<TutorialManager>.Instance.IsTutorial()) {
            Singleton<TutorialManager>.Instance.mainScene = this;
            Singleton<TutorialManager>.Instance.ShowTutorial();
        } else if (hasNews) {
            ShowNextNews();
        } else if (hasDailyLogin) {
            ShowNextDailyLogin();
        }
    }

    /// <summary>
    /// Walks the news list from newsIndex. Entries the player hid for today, and ad entries that
    /// cannot play, are skipped by recursing to the next entry, and the first remaining entry is
    /// opened as a NewsPage. When that page closes, OnSubPageDestroy calls this method again after
    /// 0.1 seconds. The recursion depth is at most the number of entries left.
    /// </summary>
    public void ShowNextNews()
    {
        // Same as newsIndex < Count. Once the index is past the end, the call does nothing and
        // leaves showedNews as it was.
        if (Singleton<GameDataManager>.Instance.listNews.Count >= newsIndex + 1) {
            NewsData newsData = Singleton<GameDataManager>.Instance.listNews[newsIndex];
            int notShowTodayDate = PlayerPrefs.GetInt("NewsNotShowTodayDate_" + newsData.id.ToString());
            int notShowToday = PlayerPrefs.GetInt("NewsNotShowToday_" + newsData.id.ToString());
            bool displayed = (notShowTodayDate == DateTime.Now.Day && notShowToday == 1);
            // A redirect written as "action:play_ads" is only worth showing when an ad can
            // actually play, so such an entry is treated as already shown while no ad is ready.
            if (!displayed && !string.IsNullOrEmpty(newsData.redirectUrl) && newsData.redirectUrl.StartsWith("action:")) {
                string action = newsData.redirectUrl.Replace("action:", string.Empty);
                switch (action) {
                    case "play_ads":
                        displayed = !Advertisement.IsReady();
                        break;
                    default:
                        break;
                }
            }
            if (displayed) {
                // showedNews becomes true exactly when the entry just handled is the last one. For
                // example, with 3 entries and newsIndex 2, Count == 3 == newsIndex + 1.
                Singleton<GameDataManager>.Instance.showedNews = (Singleton<GameDataManager>.Instance.listNews.Count == newsIndex + 1);
                newsIndex++;
                ShowNextNews();
            } else {
                // Opening the page turns on the dim layer through the OpenPage override.
                NewsPage popup = OpenPage(PageManager.pageResourcesPath + "NewsPage") as NewsPage;
                popup.SetContent(newsData);
                Singleton<GameDataManager>.Instance.showedNews = (Singleton<GameDataManager>.Instance.listNews.Count == newsIndex + 1);
                newsIndex++;
            }
        }
    }

    /// <summary>
    /// Walks the daily-login list from dailyLoginIndex. Entries hidden for today are skipped by
    /// recursing, and a visible entry opens a DailyLoginPage. An entry whose show flag is false
    /// uses up one call: the index advances, but nothing opens and the walk does not continue to
    /// the next entry.
    /// </summary>
    public void ShowNextDailyLogin()
    {
        // Reads userData without a null check, so the daily-login flow depends on login data being
        // loaded.
        if (Singleton<GameDataManager>.Instance.userData.listDailyLogin.Count >= dailyLoginIndex + 1) {
            DailyLoginData dailyLoginData = Singleton<GameDataManager>.Instance.userData.listDailyLogin[dailyLoginIndex];
            if (dailyLoginData.show) {
                int notShowToday = PlayerPrefs.GetInt("DailyLoginNotShowToday_" + dailyLoginData.id.ToString());
                int notShowTodayDate = PlayerPrefs.GetInt("DailyLoginNotShowTodayDate_" + dailyLoginData.id.ToString());
                bool displayed = (notShowTodayDate == DateTime.Now.Day && notShowToday == 1);
                if (displayed) {
                    // Marks the daily-login walk finished when the skipped entry is the last one,
                    // then recurses to the next entry.
                    Singleton<GameDataManager>.Instance.showedDailyLogin = (Singleton<GameDataManager>.Instance.userData.listDailyLogin.Count == dailyLoginIndex + 1);
                    dailyLoginIndex++;
                    ShowNextDailyLogin();
                    return;
                } else {
                    DailyLoginPage popupPage = OpenPage(PageManager.pageResourcesPath + "DailyLoginPage") as DailyLoginPage;
                    popupPage.dailyLoginData = dailyLoginData;
                }
            }
            // Reached after a page was opened or a hidden-flag entry was passed over; it marks
            // whether the list is finished and moves the cursor on.
            Singleton<GameDataManager>.Instance.showedDailyLogin = (Singleton<GameDataManager>.Instance.userData.listDailyLogin.Count == dailyLoginIndex + 1);
            dailyLoginIndex++;
        }
    }

    /// <summary>
    /// Moves the bobbing timer back and forth in unscaled time: it rises until it reaches 0.5,
    /// flips direction, falls until it reaches 0, and flips again. At 60 fps each step is about
    /// 0.0167, so one half-swing takes about 30 frames.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (collectItemMoveUp) {
            if (deltaTime >= 0.5f) {
                collectItemMoveUp = !collectItemMoveUp;
            } else if (Time.unscaledDeltaTime < 0.5f) {
                deltaTime += Time.unscaledDeltaTime;
            }
        } else {
            if (deltaTime <= 0f) {
                collectItemMoveUp = !collectItemMoveUp;
            } else if (Time.unscaledDeltaTime < 0.5f) {
                deltaTime -= Time.unscaledDeltaTime;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Both handlers were added to static events in Awake; without removing them, the events
        // would keep referencing this destroyed page.
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
        FacebookControllerEvent.onInitSuccess -= OnInitSuccess;
    }

    void OnApplicationPause(bool pause)
    {
        // Only on resume, not on pause: the session is refreshed with a re-login request whose
        // response also comes back to ProcessRequestCallback.
        if (!pause) {
            Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.ReLoginApi, new Dictionary<string, string>(), this, false, true, false);
        }
    }
    #endregion

    #region public methods

    /// <summary>
    /// Runs at the start of every OnUserDataUpdate, so the ad button's visibility is re-checked
    /// whenever user data changes.
    /// </summary>
    public override void UpdatePageContent()
    {
        base.UpdatePageContent();

        // Ads are initialised lazily on the first content refresh. The button stays hidden until
        // the ad service reports an ad ready, and a later refresh reveals it.
        if (!Advertisement.isInitialized) {
            Advertisement.Initialize(UnityAdsConfig.GetGameId(), UnityAdsConfig.IsTestMode());
        }
        buttonAdsObj.SetActive(Advertisement.IsReady());
    }

    /// <summary>
    /// Clicks are routed by the button GameObject's name, so renaming a button in the prefab
    /// silently drops its action into the default case.
    /// </summary>
    public override void PageBtnClick(Button button)
    {
        Debug.Log("MainScene PageBtnClick:" + button.name);
        base.PageBtnClick(button);

        switch (button.name) {
            case "ButtonAchievement":
                OpenPage(PageManager.pageResourcesPath + "AchievementPage");
                break;
            case "ButtonLuckyDraw":
                LuckyDrawPage luckyDrawPage = OpenPage(PageManager.pageResourcesPath + "LuckyDrawPage") as LuckyDrawPage;
                if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                    // The tutorial advances only at its lucky-draw sub-step (step 5, sub-step 7),
                    // and the opened page is handed to the tutorial so it can guide the player on
                    // that page.
                    if (Singleton<TutorialManager>.Instance.tutorialStep == 5 && Singleton<TutorialManager>.Instance.CurrentStep() == 7) {
                        Singleton<TutorialManager>.Instance.SetTutorialLuckyDrawPage(luckyDrawPage);
                        Singleton<TutorialManager>.Instance.TutorialNext();
                    }
                }
                break;
            case "ButtonDailyMission":
                OpenPage(PageManager.pageResourcesPath + "DailyMissionPage");
                break;
            case "ButtonRanking":
                // Ranking unlocks at level 5. Below that level, the API error popup prefab is
                // reused to show a fixed lock message with an empty body.
                if (Singleton<GameDataManager>.Instance.userData.level >= 5) {
                    OpenPage(PageManager.pageResourcesPath + "RankingPage");
                    Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.Ranking);
                } else {
                    ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                    popup.title = "等級5解鎖";
                    popup.message = string.Empty;
                }
                break;
            case "ButtonLuckyWheel":
                OpenPage(PageManager.pageResourcesPath + "DailyLuckyDrawPage");
                break;
            case "ButtonMail":
                OpenPage(PageManager.pageResourcesPath + "MailPage");
                break;
            case "ButtonFurniture":
                OpenPage(PageManager.pageResourcesPath + "FurniturePage");
                // The furniture page opens together with map edit mode. Opening it also clears the
                // new-furniture flag and hides its bubble, so the bubble stays hidden until the
                // flag is set again.
                mapController.SetEditMode(true, true);
                if (Singleton<GameDataManager>.Instance.newFurnitures) {
                    Singleton<GameDataManager>.Instance.newFurnitures = false;
                    imageBubbleFurniture.gameObject.SetActive(Singleton<GameDataManager>.Instance.newFurnitures);
                }

                if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                    if (Singleton<TutorialManager>.Instance.tutorialStep == 1) {
                        // Both tutorial sub-steps 1 and 5 of step 1 wait for this button.
                        if (Singleton<TutorialManager>.Instance.CurrentStep() == 1 || Singleton<TutorialManager>.Instance.CurrentStep() == 5) {
                            Singleton<TutorialManager>.Instance.TutorialNext();
                        }
                    }
                }
                break;
            case "ButtonFriends":
                OpenPage(PageManager.pageResourcesPath + "FriendPage");
                Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.FriendMissionPartOne);
                break;
            case "ButtonTransaction":
                TransactionPage transPage = OpenPage(PageManager.pageResourcesPath + "TransactionPage") as TransactionPage;
                // The transaction page is filled with the player's own market slots and user id.
                transPage.SetContent(Singleton<GameDataManager>.Instance.userData.listMarketSlot, Singleton<GameDataManager>.Instance.userData.id);
                transPage.friendsTag = 1;
                Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.Transaction);
                break;
            case "ButtonStaff":
                OpenPage(PageManager.pageResourcesPath + "StaffPage");
                // Staff editing enters edit mode with the second argument false; OnSubPageDestroy
                // leaves edit mode when the StaffPage closes.
                mapController.SetEditMode(true, false);

                if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                    if (Singleton<TutorialManager>.Instance.tutorialStep == 6) {
                        if (Singleton<TutorialManager>.Instance.CurrentStep() == 1) {
                            Singleton<TutorialManager>.Instance.TutorialNext();
                        }
                    }
                }
                break;
            case "ButtonEditMode":
                mapController.SetEditMode(true, true);
                break;
            case "ButtonEndEditMode":
                mapController.SetEditMode(false, true);

                if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                    if (Singleton<TutorialManager>.Instance.tutorialStep == 1) {
                        // Sub-step 9 of tutorial step 1 ends on leaving edit mode, so the step is
                        // both advanced and recorded as finished here.
                        if (Singleton<TutorialManager>.Instance.CurrentStep() == 9) {
                            Singleton<TutorialManager>.Instance.TutorialNext();
                            Singleton<TutorialManager>.Instance.FinishTutorialStep(1);
                        }
                    }
                }
                break;
            case "ButtonMission":
                MissionPage missionPage = OpenPage(PageManager.pageResourcesPath + "MissionPage") as MissionPage;
                if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                    if (Singleton<TutorialManager>.Instance.tutorialStep == 4 && Singleton<TutorialManager>.Instance.CurrentStep() == 1) {
                        Singleton<TutorialManager>.Instance.SetTutorialMissionPage(missionPage);
                        Singleton<TutorialManager>.Instance.TutorialNext();
                    }
                }
                break;
            case "ButtonSetting":
                OpenPage(PageManager.pageResourcesPath + "SettingsPage");
                break;
            case "ButtonFriendMission":
                OpenPage(PageManager.pageResourcesPath + "FriendMissionPage");
                break;
            case "ButtonAddCoin":
                // Coin and diamond purchases open the same payment popup, marked
                // DoesNotGetDestroy, on different tabs.
                PopupPayment coinPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                coinPopup.popuptab = PopupPayment.PopupTab.Coin;
                break;
            case "ButtonAddDiamond":
                PopupPayment popup2 = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                popup2.popuptab = PopupPayment.PopupTab.Gem;
                break;
            case "ButtonAds":
                ShowUnityAds();
                break;
            default:
                break;
        }
    }
    #endregion

    #region UnityAds

    /// <summary>
    /// Share result handler for the level-up share button; it only logs the returned post id.
    /// </summary>
    private void FbShareLinkCallback(IShareResult result)
    {
        Debug.Log("FbShareLinkCallback PostId: " + result.PostId);
    }

    /// <summary>
    /// On SDK initialisation, any session left logged in is logged out, so the screen does not keep
    /// an earlier Facebook session.
    /// </summary>
    private void OnInitSuccess()
    {
        if (Singleton<FacebookController>.Instance.IsLoggedIn) {
            LogoutFacebook();
        }
    }

    /// <summary>
    /// Handlers are added for each login attempt, and whichever outcome arrives removes both, so
    /// repeated attempts do not stack handlers.
    /// </summary>
    public void LoginFacebook()
    {
        FacebookControllerEvent.onLoginSuccess += OnLoginFbSuccess;
        FacebookControllerEvent.onLoginFailed += OnLoginFbFailed;

        Singleton<FacebookController>.Instance.LogInWithReadPermissions();
    }

    private void OnLoginFbSuccess()
    {
        FacebookControllerEvent.onLoginSuccess -= OnLoginFbSuccess;
        FacebookControllerEvent.onLoginFailed -= OnLoginFbFailed;
    }

    private void OnLoginFbFailed(string error)
    {
        FacebookControllerEvent.onLoginSuccess -= OnLoginFbSuccess;
        FacebookControllerEvent.onLoginFailed -= OnLoginFbFailed;
    }

    /// <summary>
    /// The logout handler removes itself when it runs, so each logout call adds exactly one
    /// handler.
    /// </summary>
    public void LogoutFacebook()
    {
        FacebookControllerEvent.onLogout += OnLogoutFb;

        Singleton<FacebookController>.Instance.Logout();
    }

    private void OnLogoutFb()
    {
        FacebookControllerEvent.onLogout -= OnLogoutFb;

        Debug.Log("Facebook Logout");
    }

    /// <summary>
    /// Does nothing when no ad is ready; the result arrives asynchronously in HandleUnityAdsResult.
    /// </summary>
    public void ShowUnityAds()
    {
        if (Advertisement.IsReady()) {

            var options = new ShowOptions { resultCallback = HandleUnityAdsResult };
            Advertisement.Show(options);
        }
    }

    void HandleUnityAdsResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                // A finished ad asks the server for the reward with null arguments; the success or
                // failure popup is shown from ProcessRequestCallback's UpdateAdsApi branch.
                Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.UpdateAdsApi, null, this);
                break;
            case ShowResult.Skipped:
            // Skipped and failed ads share one message popup, and nothing is sent to the server.
            case ShowResult.Failed:
                ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                popup.title = Localization.Get("lbUnityAdsT");
                popup.message = Localization.Get("lbUnityAdsFailReward");
                break;
        }
    }

    #endregion

    #region network callback
    /// <summary>
    /// Dispatches each response by its request url, treating error code 0 as success; most failures
    /// are ignored or only logged. Every branch returns Continue.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url) {
            case DorretraSDKConfig.LoginApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // A data value of -1 means the login found no account, so one is created with
                    // fixed name and language values; any other value means the account exists,
                    // and the map is built from the user data GameDataManager holds.
                    if (jsonNode[DorretraSDKConfig.KEY_DATA].AsInt != -1) {
                        mapController.Setup(Singleton<GameDataManager>.Instance.userData);
                    } else {
                        Dictionary<string, string> dicArg = new Dictionary<string, string>();
                        dicArg.Add("user_name", "Dorretra");
                        dicArg.Add("language", "zh_HK");
                        Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.CreateApi, dicArg, this);
                    }
                }
                break;
            case DorretraSDKConfig.CreateApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // The new account id is saved to PlayerPrefs before the second login, which
                    // completes the Login → Create → Login chain.
                    PlayerPrefs.SetString(DorretraSDKConfig.USER_ID_PREF, Singleton<GameDataManager>.Instance.userData.id.ToString());
                    PlayerPrefs.Save();
                    Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.LoginApi, new Dictionary<string, string>(), this);
                }
                break;
            case DorretraSDKConfig.BuyFacilityApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // A purchase is applied locally from the returned instance. The map grid is
                    // updated, and the price is subtracted from the currency named by priceType; a
                    // price type with no case here leaves the balances unchanged. For example,
                    // 1000 coins minus a 300-coin facility leaves 700, and the coin counter then
                    // rolls down from 1000 to 700 without delay.
                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["new_instance"] != null) {
                        UserData userData = Singleton<GameDataManager>.Instance.userData;
                        FacilityInstanceData newInstanceData = userData.AddFacilityInstance(jsonNode[DorretraSDKConfig.KEY_DATA]["new_instance"]);
                        mapController.UpdateGridMap(newInstanceData);

                        FacilityData facilityData = newInstanceData.facility;
                        switch (facilityData.priceType) {
                            case CurrencyData.Type.kCoin: userData.coin -= facilityData.price; break;
                            case CurrencyData.Type.kRealCoin: userData.realCoin -= facilityData.price; break;
                            case CurrencyData.Type.kCoupon1: userData.coupon1 -= facilityData.price; break;
                            case CurrencyData.Type.kCoupon2: userData.coupon2 -= facilityData.price; break;
                            case CurrencyData.Type.kCoupon3: userData.coupon3 -= facilityData.price; break;
                        }
                        OnUserDataUpdate(userData);
                    }
                }
                break;
            case DorretraSDKConfig.BuyDecorationApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["new_instance"] != null) {
                        UserData userData = Singleton<GameDataManager>.Instance.userData;
                        DecorationInstanceData newInstanceData = userData.AddDecorationInstance(jsonNode[DorretraSDKConfig.KEY_DATA]["new_instance"]);
                        mapController.UpdateGridMap(newInstanceData);
                        DecorationData decoData = newInstanceData.decoration;
                        switch (decoData.priceType) {
                            case CurrencyData.Type.kCoin: userData.coin -= decoData.price; break;
                            case CurrencyData.Type.kRealCoin: userData.realCoin -= decoData.price; break;
                            case CurrencyData.Type.kCoupon1: userData.coupon1 -= decoData.price; break;
                            case CurrencyData.Type.kCoupon2: userData.coupon2 -= decoData.price; break;
                            case CurrencyData.Type.kCoupon3: userData.coupon3 -= decoData.price; break;
                        }
                        OnUserDataUpdate(userData);
                    }
                    // Mission progress included in the response is merged into the user data after
                    // the purchase is applied.
                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["mission_arr"] != null) {
                        Singleton<GameDataManager>.Instance.userData.UpdateMission(jsonNode[DorretraSDKConfig.KEY_DATA]["mission_arr"]);
                    }
                }
                break;
            case DorretraSDKConfig.EditDecorationApi:
            case DorretraSDKConfig.EditFacilityApi:
            case DorretraSDKConfig.EditSpecialFacilityApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["mission_arr"] != null) {
                        Singleton<GameDataManager>.Instance.userData.UpdateMission(jsonNode[DorretraSDKConfig.KEY_DATA]["mission_arr"]);
                    }
                }
                break;
            case DorretraSDKConfig.CollectSupplierItemApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["supplier_slot_arr"] != null) {
                        Singleton<GameDataManager>.Instance.userData.UpdateSupplierInstance(jsonNode[DorretraSDKConfig.KEY_DATA]["supplier_slot_arr"]);
                        // The response replaces the supplier slots; then one pending removal is
                        // dropped from the queue of the supplier named by the request's
                        // supplier_index. That index must parse as an integer.
                        if (request.parameters.ContainsKey("supplier_index")) {
                            SupplierInstanceData supplierInstance = 
                                   Singleton<GameDataManager>.Instance.userData.GetSupplierInstanceDataByIndex(int.Parse(request.parameters["supplier_index"]));
                            if (supplierInstance != null) {
                                if (supplierInstance.waitingRemoveQueue.Count > 0) {
                                    supplierInstance.waitingRemoveQueue.Dequeue();
                                }
                            }
                        }
                    }
                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["item_instance_arr"] != null) {
                        Singleton<GameDataManager>.Instance.userData.UpdateItemInstance(jsonNode[DorretraSDKConfig.KEY_DATA]["item_instance_arr"]);
                    }
                } else {
                    Debug.Log(DorretraSDKConfig.CollectSupplierItemApi + " : " + request.apiErrorCode);
                }
                break;
            case DorretraSDKConfig.CollectFacilitiItemApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // The facility id is read from the request's parameters, and one entry is
                    // dequeued from that facility's pending-removal queue when the queue is not
                    // empty.
                    FacilityInstanceData facilityInstance = Singleton<GameDataManager>.Instance.userData.GetFacilityInstanceData(int.Parse(request.parameters["facility_instance_id"]));
                    if (facilityInstance != null) {
                        if (facilityInstance.waitingRemoveQueue.Count > 0) {
                            facilityInstance.waitingRemoveQueue.Dequeue();
                        }
                    }

                    if (jsonNode[DorretraSDKConfig.KEY_DATA]["item_instance_arr"] != null) {
                        Singleton<GameDataManager>.Instance.userData.UpdateItemInstance(jsonNode[DorretraSDKConfig.KEY_DATA]["item_instance_arr"]);
                    }
                } else {
                    Debug.Log(DorretraSDKConfig.CollectFacilitiItemApi + " : " + request.apiErrorCode);
                }
                break;
            case DorretraSDKConfig.NpcMissionCompleteApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // The NPC leaves as completed, and the mission popup kept in _tempPopup, if
                    // any, fades out.
                    mapController.unitController.NpcLeave(true);
                    if (_tempPopup != null) {
                        _tempPopup.FadeOut();
                    }
                }
                break;
            case DorretraSDKConfig.NpcMissionCancelApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    mapController.unitController.NpcLeave(false);
                }
                break;
            case DorretraSDKConfig.UserCollectRealCoinRewardApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // Clears the unit controller's genRealCoin flag after a successful real-coin
                    // reward claim.
                    mapController.unitController.genRealCoin = false; 
                }
                break;
            case DorretraSDKConfig.UserHireStaffApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    // The hire or reject answer is passed to the unit controller, and the hire
                    // popup stored in OnPopupButtonClick fades out.
                    mapController.unitController.RandomStaffResponse(true);
                    if (_tempPopup != null) {
                        _tempPopup.FadeOut();
                    }
                }
                break;
            case DorretraSDKConfig.UserRejectStaffApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    mapController.unitController.RandomStaffResponse(false);
                    if (_tempPopup != null) {
                        _tempPopup.FadeOut();
                    }
                }
                break;
            case DorretraSDKConfig.CollectStaffItemApi:
                if (jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt == 0) {
                    mapController.unitController.UpdateStaffInstance();
                }
                break;
            case DorretraSDKConfig.UpdateAdsApi:
                int errorCode = jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt;
                if (errorCode == 0) {
                    ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                    popup.title = Localization.Get("lbUnityAdsT");
                    popup.message = Localization.Get("lbUnityAdsGetReward");
                } else {
                    ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                    popup.title = Localization.Get("lbUnityAdsT");
                    popup.message = Localization.Get("lbUnityAdsNoReward");
                }
                break;
            case DorretraSDKConfig.ClaimRatingRewardApi:
                int errorCode2 = jsonNode[DorretraSDKConfig.KEY_ERROR_CODE].AsInt;
                if (errorCode2 == 0) {
                    ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                    popup.title = Localization.Get("lbRatingRewardT");
                    popup.message = Localization.Get("lbRatingRewardM");
                } else if (errorCode2 == -3) {
                    ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f) as ConfirmMessagePopupPage;
                    popup.title = Localization.Get("lbRatingRewardFailT");
                    popup.message = Localization.Get("lbRatingRewardFailM");
                }
                break;
            default:
                break;
        }

        return RequestCallbackResult.Continue;
    }

    #endregion

    #region public methods
    /// <summary>
    /// Brings the header in line with userData in a fixed order: the ad button, the level and
    /// experience bar, each currency counter, the badge counts, the staff skill bar and, when no
    /// page is open, the staff level-up popup. Each counter keeps its last shown value in a
    /// current* field, so only real changes are animated.
    /// </summary>
    private void OnUserDataUpdate(UserData userData)
    {
        UpdatePageContent();

        textLv.text = userData.level.ToString();
        // On the first update the bar jumps straight to the current ratio. For example, 30 of 120
        // experience gives from = to = 0.25, with no animation.
        if (currentLevel == -1) {
            currentLevel = userData.level;
            csExp.from = (float)userData.exp / (float)userData.requireExp;
            csExp.to = (float)userData.exp / (float)userData.requireExp;
        } else {
            // After a level-up the bar starts from empty and fills to the new ratio; at the same
            // level it animates from the previous target to the new one.
            if (currentLevel != userData.level) {
                csExp.from = 0f;
                currentLevel = userData.level;
            } else {
                csExp.from = csExp.to;
            }
            if (startExpPos != Vector3.zero) {
                PlayReceiveCurrencyAnimation(imageExp.sprite, startExpPos, imageExp.rectTransform.position, tempExp, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_9"));
                startExpPos = Vector3.zero;
                tempExp = -1;
                expDelayTime = 1.2f;
            }
            // Any queued level-up opens the level-up popup, and its buttons are handled by
            // OnPopupButtonClick. Reaching level 8 also closes every open sub-page, clearing the
            // screen for the car-unlock sequence that the popup leads to.
            if (Singleton<GameDataManager>.Instance.listLevelUp.Count > 0) {
                PopupLevelUp popupPage = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupLevelUp", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupLevelUp;
                popupPage.popupResultButton = OnPopupButtonClick;

                if (currentLevel == 8) {
                    foreach (var item in subPageList) {
                        item.ClosePage();
                    }
                }
            }
            csExp.delay = expDelayTime;
            csExp.to = (float)userData.exp / (float)userData.requireExp;
        }

        if (currentCoin == -1) {
            currentCoin = userData.coin;
            rcCoin.textString = userData.coin.ToString();
        } else {
            if (currentCoin != userData.coin) {
                // Only an increase with a start position set plays the fly-in. For example, a
                // balance going from 500 to 650 shows "+150" and starts rolling after 1.2 seconds.
                // A drop rolls at once with no delay.
                if (userData.coin > currentCoin && startCoinPos != Vector3.zero) {
                    PlayReceiveCurrencyAnimation(imageCoin.sprite, startCoinPos, imageCoin.rectTransform.position, userData.coin - currentCoin, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8"));
                    startCoinPos = Vector3.zero;
                    coinDealyTime = 1.2f;
                } else if (userData.coin < currentCoin) {
                    coinDealyTime = 0f;
                }

                rcCoin.StartRolling(currentCoin, userData.coin, coinDealyTime);
                currentCoin = userData.coin;
            }
        }

        if (currentRealCoin == -1) {
            currentRealCoin = userData.realCoin;
            rcRealCoin.textString = userData.realCoin.ToString();
        } else {
            if (currentRealCoin != userData.realCoin) {
                if (userData.realCoin > currentRealCoin && startRealCoinPos != Vector3.zero) {
                    PlayReceiveCurrencyAnimation(imageRealCoin.sprite, startRealCoinPos, imageRealCoin.rectTransform.position, userData.realCoin - currentRealCoin, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_10"));
                    startRealCoinPos = Vector3.zero;
                    realCoinDealyTime = 1.2f;
                } else if (userData.realCoin < currentRealCoin) {
                    realCoinDealyTime = 0f;
                }

                rcRealCoin.StartRolling(currentRealCoin, userData.realCoin, realCoinDealyTime);
                currentRealCoin = userData.realCoin;
            }
        }

        if (currentCoupon1 == -1) {
            currentCoupon1 = userData.coupon1;
            rcCoupon1.textString = userData.coupon1.ToString();
        } else {
            if (currentCoupon1 != userData.coupon1) {
                if (userData.coupon1 > currentCoupon1 && startCoupon1Pos != Vector3.zero) {
                    // Coupon effects take their sprite from CurrencyData instead of the header
                    // image.
                    PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon1), startCoupon1Pos, imageCoupon1.rectTransform.position, userData.coupon1 - currentCoupon1, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_11"));
                    startCoupon1Pos = Vector3.zero;
                    coupon1DealyTime = 1.2f;
                } else if (userData.coupon1 < currentCoupon1) {
                    coupon1DealyTime = 0f;
                }

                rcCoupon1.StartRolling(currentCoupon1, userData.coupon1, coupon1DealyTime);
                currentCoupon1 = userData.coupon1;
            }
        }

        if (currentCoupon2 == -1) {
            currentCoupon2 = userData.coupon2;
            rcCoupon2.textString = userData.coupon2.ToString();
        } else {
            if (currentCoupon2 != userData.coupon2) {
                if (userData.coupon2 > currentCoupon2 && startCoupon2Pos != Vector3.zero) {
                    PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon2), startCoupon2Pos, imageCoupon2.rectTransform.position, userData.coupon2 - currentCoupon2, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_11"));
                    startCoupon2Pos = Vector3.zero;
                    coupon2DealyTime = 1.2f;
                } else if (userData.coupon2 < currentCoupon2) {
                    coupon2DealyTime = 0f;
                }

                rcCoupon2.StartRolling(currentCoupon2, userData.coupon2, coupon2DealyTime);
                currentCoupon2 = userData.coupon2;
            }
        }

        if (currentCoupon3 == -1) {
            currentCoupon3 = userData.coupon3;
            rcCoupon3.textString = userData.coupon3.ToString();
        } else {
            if (currentCoupon3 != userData.coupon3) {
                if (userData.coupon3 > currentCoupon3 && startCoupon3Pos != Vector3.zero) {
                    PlayReceiveCurrencyAnimation(CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon3), startCoupon3Pos, imageCoupon3.rectTransform.position, userData.coupon3 - currentCoupon3, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_11"));
                    startCoupon3Pos = Vector3.zero;
                    coupon3DealyTime = 1.2f;
                } else if (userData.coupon3 < currentCoupon3) {
                    coupon3DealyTime = 0f;
                }

                rcCoupon3.StartRolling(currentCoupon3, userData.coupon3, coupon3DealyTime);
                currentCoupon3 = userData.coupon3;
            }
        }

        // Counts friend-mission requests sent to this user that are still in the request state.
        List<FriendMissionData> listFM = Singleton<GameDataManager>.Instance.userData.listFriendMission.FindAll(
            fm => fm.toUserId == userData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest);
        // Each badge shows counts 1 to 3 as digits and anything above 3 as "N", and its bubble is
        // hidden when the count is 0.
        textFriendMissionCount.text = listFM.Count > 3 ? "N" : listFM.Count.ToString();
        textFriendMissionCount.transform.parent.gameObject.SetActive(listFM.Count > 0);
        friendMissionAnimator.Play(listFM.Count > 0 ? "play" : "stop");

        int mailCount = userData.GetMailCount();
        textMailCount.text = mailCount > 3 ? "N" : mailCount.ToString();
        textMailCount.transform.parent.gameObject.SetActive(mailCount > 0);
        mailAnimator.Play(mailCount > 0 ? "play" : "stop");

        int achievementCount = userData.GetCanClaimAchievementCount();
        textAchievementCount.text = achievementCount > 3 ? "N" : achievementCount.ToString();
        textAchievementCount.transform.parent.gameObject.SetActive(achievementCount > 0);

        int dailyMissionCount = userData.GetCanClaimDailyMissionCount();
        textDailyMissionCount.text = dailyMissionCount > 3 ? "N" : dailyMissionCount.ToString();
        textDailyMissionCount.transform.parent.gameObject.SetActive(dailyMissionCount > 0);

        imageBubbleFurniture.gameObject.SetActive(Singleton<GameDataManager>.Instance.newFurnitures);

        // Runs as a coroutine because rebuilding the skill icons has to wait one frame after
        // destroying the old ones.
        StartCoroutine(UpdateStaffSkillContent());
        if (Singleton<GameDataManager>.Instance.listStaffLevelUp.Count > 0) {
            // The staff level-up popup is shown only when no sub-page is open; otherwise it waits
            // in the list until OnSubPageDestroy sees the last page close.
            if (subPageList.Count <= 0) {
                string msg = string.Empty;
                foreach (var item in Singleton<GameDataManager>.Instance.listStaffLevelUp) {
                    StaffInstanceData staffInstance = Singleton<GameDataManager>.Instance.userData.GetStaffInstanceById(item);
                    StaffData staff = staffInstance.staff;
                    msg += string.Format(Localization.Get("lblStaffLevelup"), staff.name, staffInstance.level) + "\n";
                }
                // Each staff line ends with a newline, and the last one is cut off. For example,
                // two staff give "line1\nline2". The list is then cleared so the same level-ups
                // are not announced twice.
                msg = msg.Substring(0, msg.Length - 1);

                ConfirmMessagePopupPage popup =
                    PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupStaffLevelUp", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as ConfirmMessagePopupPage;
                popup.message = msg;
                Singleton<GameDataManager>.Instance.listStaffLevelUp.Clear();
            }
        }
    }

    /// <summary>
    /// Rebuilds the skill icon row only when the set of active skill ids differs from the last
    /// rebuild. Because the counts are compared first, equal counts plus every new key being
    /// present means the two key sets are identical.
    /// </summary>
    public IEnumerator UpdateStaffSkillContent()
    {
        bool needChange = false;
        Dictionary<int, StaffSkillData> dicSkill = Singleton<GameDataManager>.Instance.userData.GetStaffActiveSkill();
        if (dicSkill.Count != _dicSkill.Count) {
            needChange = true;
        } else {
            foreach (var skillId in dicSkill.Keys) {
                if (!_dicSkill.ContainsKey(skillId)) {
                    needChange = true;
                    break;
                }
            }
        }

        if (needChange) {
            _dicSkill = dicSkill;
            foreach (Transform item in skillContainer) {
                Destroy(item.gameObject);
            }

            // Destroy takes effect at the end of the frame, so waiting one frame keeps old and new
            // icons from sitting in the layout together.
            yield return 0;

            if (_dicSkill.Count > 0) {
                foreach (StaffSkillData skillData in _dicSkill.Values) {
                    IconBase script = Instantiate(iconBase).GetComponent<IconBase>();
                    script.iconData = skillData;
                    // Each icon is sized 80×80 and parented without keeping world position, so the
                    // container's layout places it.
                    script.SetSize(80, 80);
                    script.transform.SetParent(skillContainer, false);
                    staffSkillDescTootip.SetupListener(script);
                }
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Swaps the two panels with 0.5-second tweens: the bottom bar slides 150 units down out of
    /// view while the edit panel rises to 0, and the reverse happens when leaving edit mode.
    /// </summary>
    public void SetEditMode(bool isEditMode)
    {
        if (isEditMode) {
            rtBottom.DOAnchorPosY(-150, 0.5f);
            rtEditMode.DOAnchorPosY(0, 0.5f);
        } else {
            rtBottom.DOAnchorPosY(0, 0.5f);
            rtEditMode.DOAnchorPosY(-150, 0.5f);
        }
    }

    public void SetEditButtonActive(bool active, bool needRotate, bool needFillAll, bool needStore)
    {
        // SetActive is called only when the state actually changes; the three sub-buttons are
        // updated on every call.
        if (editButton.gameObject.activeSelf != active) {
            editButton.gameObject.SetActive(active);
        }

        editButton.SetRotateButtonActive(needRotate);
        editButton.SetFillAllButtonActive(needFillAll);
        editButton.SetStoreButtonActive(needStore);
    }

    /// <summary>
    /// Converts a viewport point (0..1) into canvas coordinates measured from the centre. For
    /// example, on a 1080×1920 canvas the point (0.5, 0.25) gives (0, -480).
    /// </summary>
    public void SetEditButtonPosition(Vector2 viewPos)
    {
        if (editButton.rt != null) {
            float x = viewPos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
            float y = viewPos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
            editButton.rt.anchoredPosition = new Vector2(x, y);
        }
    }

    public void SetEditModeButtonActive(bool active)
    {
        // Tweens the "cannot end editing" indicator only when the button's state changes, so
        // repeated calls do not restart the animation.
        if (buttonEndEditMode.interactable != active) {
            buttonEndEditMode.interactable = active;
            rtCannotEditEnd.transform.DOScale(!active ? Vector3.one : Vector3.zero, 0.25f);
        }
    }

    /// <summary>
    /// Places each collect bubble over its world object by converting the world position to
    /// viewport and then to canvas coordinates. The shared bobbing offset of deltaTime × 6 is added
    /// in world space first, so a timer of 0.25 lifts every bubble by 1.5 units. Items without a
    /// parent transform are left where they are.
    /// </summary>
    public void SetCollectItemPosition(Camera camera)
    {
        CollectItem[] all = collectItemContainer.GetComponentsInChildren<CollectItem>();
        foreach (var item in all) {
            if (item.parentTransform != null) {
                Vector3 deltaPos = new Vector3(0f, deltaTime * 6f, 0f);
                Vector3 tempPos = item.parentTransform.position + item.deltaPosition + deltaPos;
                Vector2 viewPos = camera.WorldToViewportPoint(tempPos);
                float x = viewPos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
                float y = viewPos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
                item.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }
        }
    }

    /// <summary>
    /// Same projection as the collect items but without the bobbing offset.
    /// </summary>
    public void SetEmojiItemPosition(Camera camera)
    {
        EmojiItem[] all = emojiItemContainer.GetComponentsInChildren<EmojiItem>();
        foreach (var item in all) {
            if (item.parentTransform != null) {
                Vector3 tempPos = item.parentTransform.position + item.deltaPosition;
                Vector2 viewPos = camera.WorldToViewportPoint(tempPos);
                float x = viewPos.x * rtCanvas.sizeDelta.x - rtCanvas.sizeDelta.x * 0.5f;
                float y = viewPos.y * rtCanvas.sizeDelta.y - rtCanvas.sizeDelta.y * 0.5f;
                item.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }
        }
    }

    /// <summary>
    /// Every page opened through this scene turns the dim layer on; OnSubPageDestroy turns it off
    /// once the last sub-page is gone.
    /// </summary>
    public override Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool clearCurrChild = false)
    {
        dimBg.enabled = true;
        return base.OpenPage(path, transitionType, clearCurrChild);
    }

    public override void OnSubPageDestroy(SubPage subPage)
    {
        base.OnSubPageDestroy(subPage);

        // Closing the staff page leaves edit mode. Closing a news page continues the popup chain
        // after 0.1 seconds, with the next news entry if any remain or the daily-login flow once
        // the last one has been reached.
        if (subPage.GetType() == typeof(StaffPage)) {
            mapController.SetEditMode(false, false);
        } else if (subPage.GetType() == typeof(NewsPage) && !Singleton<GameDataManager>.Instance.showedNews) {
            DOTween.Sequence().AppendInterval(0.1f).AppendCallback(()=> { ShowNextNews(); });
        } else if (subPage.GetType() == typeof(NewsPage) && Singleton<GameDataManager>.Instance.showedNews) {
            DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() => { ShowNextDailyLogin(); });
        }

        itemDataTooltip.Hide();

        // When the last page closes, the dim layer is removed and any staff level-ups deferred by
        // OnUserDataUpdate are announced, using the same message building and clearing.
        if (subPageList.Count <= 0) {
            dimBg.enabled = false;

            if (Singleton<GameDataManager>.Instance.listStaffLevelUp.Count > 0) {
                string msg = string.Empty;
                foreach (var staffInstancdId in Singleton<GameDataManager>.Instance.listStaffLevelUp) {
                    StaffInstanceData staffInstance = Singleton<GameDataManager>.Instance.userData.GetStaffInstanceById(staffInstancdId);
                    StaffData staff = staffInstance.staff;
                    msg += string.Format(Localization.Get("lblStaffLevelup"), staff.name, staffInstance.level) + "\n";
                }
                msg = msg.Substring(0, msg.Length - 1);

                ConfirmMessagePopupPage popup =
                    PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupStaffLevelUp", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as ConfirmMessagePopupPage;
                popup.message = msg;
                Singleton<GameDataManager>.Instance.listStaffLevelUp.Clear();
            }
        }
    }

    /// <summary>
    /// Handles button answers for every popup that has this method as its result callback,
    /// dispatching on the popup's exact type and then on the button's GameObject name.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupNPCMission)) {
            PopupNPCMission popupNPCMission = popup as PopupNPCMission;
            if (button.name == "ButtonAgree") {
                // Completing the mission without real coin closes the popup at once and sends
                // use_real_coin 0.
                if (!popupNPCMission.isRealCoin) {
                    popup.FadeOut();

                    Dictionary<string, string> dicArg = new Dictionary<string, string>();
                    dicArg.Add("use_real_coin", "0");
                    Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.NpcMissionCompleteApi, dicArg, this);
                } else {
                    // Paying with real coin first checks the cost from Formula against the
                    // balance. If the balance covers it, the mission popup is kept in _tempPopup
                    // and a yes/no confirmation opens; if not, a redirect to the gem payment page
                    // opens instead.
                    int realCoinCost = Formula.CalculateCompleteCost(Singleton<GameDataManager>.Instance.userData.npcMissionData);
                    if (Singleton<GameDataManager>.Instance.userData.realCoin >= realCoinCost) {
                        _tempPopup = popup;

                        PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                        popupYesNo.title = string.Format(Localization.Get("lblCurrencyNotEnough"), Localization.Get("lblMaterial"));
                        popupYesNo.message = Localization.Get("lblRealCoinPayMsg");
                        popupYesNo.price = realCoinCost;
                        popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                        popupYesNo.popupResultButton = OnPopupButtonClick;
                    } else {
                        PopupRedirect popupRedirect =
                            PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                        popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                        popupRedirect.message = string.Empty;
                        popupRedirect.redirectTextChinese = "前往儲值";
                        popupRedirect.redirectTextEnglish = "Get more";
                        popupRedirect.redirectPage = "payment_gem";
                        popupRedirect.popupResultButton = OnPopupButtonClick;
                    }
                }
            } else if (button.name == "ButtonCancel") {
                Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.NpcMissionCancelApi, new Dictionary<string, string>(), this);
            }
        } else if (popup.GetType() == typeof(PopupHireStaff)) {
            // The hire popup is kept so the hire or reject response can fade it out.
            _tempPopup = popup;
            if (button.name == "ButtonHire") {
                PopupHireStaff popupHireStaff = popup as PopupHireStaff;
                StaffData staffData = popupHireStaff.staffData;
                bool showRedirect = false;
                // Only coin and real-coin prices are checked; any other price type goes straight
                // to the hire request.
                if (staffData.priceType == CurrencyData.Type.kCoin) {
                    if (staffData.priceAmount > Singleton<GameDataManager>.Instance.userData.coin) {
                        showRedirect = true;
                    }
                } else if (staffData.priceType == CurrencyData.Type.kRealCoin) {
                    if (staffData.priceAmount > Singleton<GameDataManager>.Instance.userData.realCoin) {
                        showRedirect = true;
                    }
                }

                if (showRedirect) {
                    PopupRedirect popupRedirect =
                        PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                    popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(staffData.priceType));
                    popupRedirect.message = string.Empty;
                    popupRedirect.redirectTextChinese = "前往儲值";
                    popupRedirect.redirectTextEnglish = "Get more";
                    // The redirect page string later selects the payment tab in the PopupRedirect
                    // branch below.
                    popupRedirect.redirectPage = (staffData.priceType == CurrencyData.Type.kRealCoin) ? "payment_gem" : "payment_coin";
                    popupRedirect.popupResultButton = OnPopupButtonClick;
                } else {
                    Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.UserHireStaffApi, new Dictionary<string, string>(), this);
                }
            } else if (button.name == "ButtonRefuse") {
                Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.UserRejectStaffApi, new Dictionary<string, string>(), this);
            }
        } else if (popup.GetType() == typeof(PopupYesNo)) {
            // A confirmation is acted on only when the pending popup is an NPC mission and the
            // confirm button was pressed; it then sends the completion with use_real_coin 1.
            if (_tempPopup != null) {
                if (_tempPopup.GetType() == typeof(PopupNPCMission)) {
                    if (button.name == "ButtonConfirm") {
                        Dictionary<string, string> dicArg = new Dictionary<string, string>();
                        dicArg.Add("use_real_coin", "1");
                        Singleton<RestaurantRequest>.Instance.CallAPI(DorretraSDKConfig.NpcMissionCompleteApi, dicArg, this);
                    }
                }
            }
        } else if (popup.GetType() == typeof(PopupLevelUp)) {
            if (button.name == "ButtonShare") {
                Facebook.Unity.FB.ShareLink(
                    new Uri("https://www.facebook.com/games/?fbs=-1&app_id=YOUR_FACEBOOK_APP_ID"), 
                    "ShareLink", 
                    string.Empty,
                    null,
                    FbShareLinkCallback);
            } else {
                // Closing the first level-up popup records the level-up tutorial feature and
                // resumes the tutorial if one is running. Otherwise, at level 8, the car-unlock
                // sequence plays. These two outcomes exclude each other for a single click.
                if (Singleton<TutorialManager>.Instance.GetTutorialFeatureStatus(TutorialManager.TutorialFeature.LevelUp) == 0) {
                    Singleton<TutorialManager>.Instance.UpdateTutorialFeatureStatus(TutorialManager.TutorialFeature.LevelUp);
                    if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                        Singleton<TutorialManager>.Instance.ShowTutorial();
                    }
                } else if (currentLevel == 8) {
                    PlayUnlockCarMission();
                }
            }
        } else if (popup.GetType() == typeof(PopupRedirect)) {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            if (button.name == "ButtonRedirect") {
                // Matched by substring: "payment_gem" contains both "payment" and "gem", so it
                // opens the gem tab, while "payment_coin" opens the coin tab. Fridge and inventory
                // redirects open their pages on the meat tab.
                if (popupRedirect.redirectPage.Contains("payment")) {
                    PopupPayment payPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                    payPopup.popuptab = popupRedirect.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
                } else if (popupRedirect.redirectPage.Contains("fridge")) {
                    FridgePage fridgePage = OpenPage(PageManager.pageResourcesPath + "FridgePage") as FridgePage;
                    fridgePage.type = FridgePage.ToggleType.kMeat;
                } else if (popupRedirect.redirectPage.Contains("inventory")) {
                    InventoryPage inventoryPage = OpenPage(PageManager.pageResourcesPath + "InventoryPage") as InventoryPage;
                    inventoryPage.type = InventoryPage.ToggleType.kMeat;
                }
            }
        }
    }

    /// <summary>
    /// Plays a "+N" icon that pops and flies to a header counter. Scaling to 1.2 takes 0–0.3 s,
    /// scaling back to 1 takes 0.3–0.5 s, a hold follows until 0.8 s, and the jump to the target
    /// runs from 0.8 to 1.3 s. A fade inserted at 1.2 s ends at 1.3 s, matching the 1.2-second
    /// counter delays set in OnUserDataUpdate. The optional sound plays on arrival, and the clone
    /// is destroyed when the sequence completes.
    /// </summary>
    public void PlayReceiveCurrencyAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int receiveCount, AudioClip _audioClip = null)
    {
        RectTransform rt = Instantiate(uiEffectItem).GetComponent<RectTransform>();
        rt.transform.SetParent(uiEffectContainer, false);
        rt.gameObject.SetActive(true);
        rt.position = startPos;
        rt.transform.Find("Image").GetComponent<Image>().sprite = sprite;
        rt.transform.Find("Text").GetComponent<Text>().text = "+" + receiveCount;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(rt.DOScale(1.2f, 0.3f));
        sequence.Append(rt.DOScale(1f, 0.2f));
        sequence.AppendInterval(0.3f);
        sequence.Append(rt.DOJump(targetPos, -100, 1, 0.5f, false));
        if (_audioClip != null) {
            sequence.AppendCallback(() => {
                RestaurantAudio.Instance.PlaySound(_audioClip);
            });
        }
        // Needs a CanvasGroup on the effect template, and the fade is placed at an absolute time
        // in the sequence rather than appended.
        sequence.Insert(1.2f, rt.GetComponent<CanvasGroup>().DOFade(0f, 0.1f));
        sequence.OnComplete(() => { Destroy(rt.gameObject); });
        sequence.Play();
    }

    public void PlayCollectItemAnimation(CollectItem collectItem, Vector3 targetPos, int preferredSize = 50, AudioClip _audioClip = null)
    {
        // Shifts the start point 5 units left and 5 units up per collect index so several items
        // collected together fan out. For example, index 2 starts at (-10, +10).
        Vector3 startPos = new Vector3(collectItem.imageIcon.rectTransform.position.x - collectItem.index * 5,
                                       collectItem.imageIcon.rectTransform.position.y + collectItem.index * 5,
                                       collectItem.imageIcon.rectTransform.position.z);

        PlayItemAnimation(collectItem.imageIcon.sprite, startPos, targetPos, collectItem.amount, preferredSize, _audioClip, true);
    }

    public void PlayCollectItemAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int amount, int preferredSize = 50, AudioClip _audioClip = null)
    {
        PlayItemAnimation(sprite, startPos, targetPos, amount, preferredSize, _audioClip, true);
    }

    public void PlaySpendItemAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int amount, int preferredSize = 50, AudioClip _audioClip = null)
    {
        PlayItemAnimation(sprite, startPos, targetPos, amount, preferredSize, _audioClip, false);
    }

    /// <summary>
    /// Shared item fly effect. A collect first hops 20 units right (jump height 50, 0.5 s) with a
    /// squash and a sound, then at 0.5 s restores its scale and reveals the "+N" label, holds for
    /// 0.5 s, and jumps to the target in a random 0.2–0.5 s. A spend shows "xN" and jumps straight
    /// to the target in 0.5 s, and its label keeps the zero scale set here.
    /// </summary>
    public void PlayItemAnimation(Sprite sprite, Vector3 startPos, Vector3 targetPos, int amount, int preferredSize = 50, AudioClip _audioClip = null, bool isCollect = true)
    {
        RectTransform rt = Instantiate(uiEffectItem).GetComponent<RectTransform>();
        rt.transform.SetParent(uiEffectContainer, false);
        rt.gameObject.SetActive(true);
        rt.transform.Find("Image").GetComponent<Image>().sprite = sprite;
        rt.transform.Find("Image").GetComponent<LayoutElement>().preferredHeight = preferredSize;
        rt.transform.Find("Image").GetComponent<LayoutElement>().preferredWidth = preferredSize;
        rt.position = startPos;
        Text collectText = rt.transform.Find("Text").GetComponent<Text>();
        collectText.text = isCollect ? "+" + amount : "x" + amount;
        collectText.rectTransform.localScale = Vector3.zero;
        rt.localScale = Vector3.one;

        Sequence sequence = DOTween.Sequence();
        if (isCollect) {
            sequence.Append(rt.DOJump(new Vector3(rt.position.x + 20f, rt.position.y, rt.position.z), 50, 1, 0.5f, false));
            sequence.InsertCallback(0f, () => { RestaurantAudio.Instance.PlaySound("sound_7"); });
            sequence.Insert(0f, rt.DOScaleX(0.5f, 0.15f));
            sequence.Insert(0f, rt.DOLocalMoveY(1.25f, 0.15f, false));
            sequence.Insert(0.5f, rt.DOScale(1f, 0.15f));
            sequence.Insert(0.5f, collectText.rectTransform.DOScale(1f, 0.2f));
            sequence.AppendInterval(0.5f);
        }
        // The random duration in the collect case lets items collected together arrive at slightly
        // different times.
        sequence.Append(rt.DOJump(targetPos, -100, 1, isCollect ? UnityEngine.Random.Range(0.2f, 0.5f) : 0.5f, false));

        if (_audioClip != null) {
            sequence.AppendCallback(()=> { 
                RestaurantAudio.Instance.PlaySound(_audioClip); 
            });
        }

        sequence.OnComplete(() => {
            Destroy(rt.gameObject);
        });

        sequence.Play();
    }

    /// <summary>
    /// Slides in the fridge bar (when the type contains "Supplier") or the inventory bar, animates
    /// it from current/size to final/size, then slides it out again. For example, 30 items out of
    /// 50 gives 0.6. The bar is in place at 0.25 s, and its target is set at 0.25 + 1.1 = 1.35 s,
    /// the same value passed as the counter's rolling delay. The bar slides back out from 2.05 to
    /// 2.3 s.
    /// </summary>
    public void PlayBarSlideAnimation(string type, int currentCount, int finalCount, int size)
    {
        float from = (float)currentCount / (float)size;
        float to = (float)finalCount / (float)size;

        UIRollingCounter roller = type.Contains("Supplier") ? rcFridgeCount : rcInventoryCount;
        CountingScrollbar scrollBar = type.Contains("Supplier") ? csFridge : csInventory;
        Text textSize = type.Contains("Supplier") ? textFridgeSize : textInventorySize;

        textSize.text = "/" + size;

        scrollBar.from = from;

        DOTween.Sequence()
               .AppendCallback(() => { roller.StartRolling(currentCount, finalCount, 1.35f); })
               .Append(scrollBar.rectTransform.DOLocalMoveX(-448, 0.25f, false))
               .AppendInterval(1.1f)
               .AppendCallback(() => { scrollBar.to = to; })
               .AppendInterval(0.7f)
               .Append(scrollBar.rectTransform.DOLocalMoveX(-678, 0.25f, false));
    }

    /// <summary>
    /// Locks input and the page's interaction, moves the camera to a fixed spot over 1 second while
    /// zooming to orthographic size 80 in parallel, starts the decoration's unlock, waits 4.5
    /// seconds, then restores input and opens the rating popup. The whole sequence takes about 5.5
    /// seconds.
    /// </summary>
    public void PlayUnlockCarMission()
    { 
        Sequence sequence = DOTween.Sequence();
        sequence.AppendCallback(() => {
            inputController.forceStopCheck = true;
        });
        sequence.AppendCallback(()=> {
            canvasGroup.interactable = false;
        });
        sequence.Append(Camera.main.transform.DOMove(new Vector3(140, 10, -200), 1f, false));
        // Inserted at time 0, so the zoom runs during the camera move instead of after it.
        sequence.Insert(0, Camera.main.DOOrthoSize(80, 1));
        sequence.AppendCallback(() => {
            mapController.carMissionDecoration.StartUnlock();
        });
        sequence.AppendInterval(4.5f);
        sequence.AppendCallback(() => {
            inputController.forceStopCheck = false;
        });
        sequence.AppendCallback(() => {
            canvasGroup.interactable = true;
        });
        sequence.OnComplete(()=> { 
            ShowRatingPopup();
        });
        sequence.Play();
    }
    
    public void ShowRatingPopup()
    {
        PopupAskRating popupPage = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupAskRating", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupAskRating;
        popupPage.popupResultButton = OnPopupButtonClick;
    }

    /// <summary>
    /// Plays the sound whose name arrives as the animation event's string parameter; the GameObject
    /// argument is not read.
    /// </summary>
    public void OnAnimationCallback(string parma, GameObject gameObject)
    {
        RestaurantAudio.Instance.PlaySound(parma);
    }

    /// <summary>
    /// Passes icons and event triggers through to the shared item tooltip, so other pages can
    /// register without holding their own reference to it.
    /// </summary>
    public void RegistItemDataTooltip(IconBase iconbase)
    {
        itemDataTooltip.SetupListener(iconbase);
    }

    public void RegistItemDataTooltip(UnityEngine.EventSystems.EventTrigger trigger, int itemDataId)
    {
        itemDataTooltip.SetupListener(trigger, itemDataId);
    }
    #endregion
}
