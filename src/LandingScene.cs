/*
 * Drives the landing screen as a step machine: a short delay, the opening video, a wait for the
 * start tap, a fade-in of the account popup, a wait for the player's choice, then a wait for
 * server replies. Update does the per-frame work of the timed steps, and every change of step goes
 * through ChangeSceneStep, which runs the exit work of the old step before the entry work of the
 * new one. Button clicks, Facebook events and server callbacks all feed that one sceneStep field.
 * A saved user id in PlayerPrefs decides between logging in and offering account creation. Server
 * replies chain further calls (create, token check, device transfer, token update, login) until a
 * successful login loads the Main scene.
 */
using SolneNo.UI_Page;
using SimpleAnimation;
using SimpleJSON;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class LandingScene : MonoBehaviour, Dorretra.Network.IRequestCallBack
{
    /// <summary>
    /// Steps in the order the screen normally passes through them; only Init, Opening and
    /// CreateAcPopupFadIn have per-frame work in Update.
    /// </summary>
    public enum SceneStep
    {
        Init = 0,
        Opening,
        WaitPressStart,
        CreateAcPopupFadIn,
        WaitCreateAcPopupAction,
        WaitRequestCallback,
    }

    /// <summary>
    /// The step being left, recorded by ChangeSceneStep so its exit work can run before sceneStep
    /// is overwritten.
    /// </summary>
    private SceneStep _preSceneStep;

    public SceneStep sceneStep;

    public Text versionText;

    /// <summary>
    /// Counted down in place during Init, so the value set in the Inspector is used up once and is
    /// not restored.
    /// </summary>
    public float delayOpening = 0.5f;

    public GameObject openingPlane;

    public VideoPlayer videoPlayer;

    public Animator animator;

    public Image imageStart;

    private bool isRequest = false;

    public GameObject createAcountPopup;

    public SimpleAnimationProperty createAcountPopupAni;

    /// <summary>
    /// Seconds elapsed in the popup fade; reset to 0 each time CreateAcPopupFadIn is entered.
    /// </summary>
    private float _aniTime;

    /// <summary>
    /// Spine graphics that get unfrozen when the start screen becomes interactive.
    /// </summary>
    public System.Collections.Generic.List<SkeletonGraphic> listSkeletonGraphic = new System.Collections.Generic.List<SkeletonGraphic>();

    /// <summary>
    /// Set by the Facebook event handlers: -1 after a failed init, 1 after init, logout or a failed
    /// login, and 3 after a successful login.
    /// </summary>
    private int _facebookStep = -1;

    private void Awake()
    {
        Application.targetFrameRate = 30;
        sceneStep = SceneStep.Init;

        // When the opening video reaches its end the screen moves on to WaitPressStart, the same
        // step a tap during the video leads to.
        videoPlayer.loopPointReached += VideoEnd;

        // Falls back to a child object named ImageStart when nothing was assigned in the
        // Inspector.
        if (imageStart == null)
        {
            imageStart = transform.Find("ImageStart").GetComponent<Image>();
        }

        // These handlers are removed again in OnDestroy, so the static events hold no reference to
        // a destroyed scene.
        FacebookControllerEvent.onInitSuccess += FacebookInitSuccess;
        FacebookControllerEvent.onInitFailed += FacebookInitFailed;
        FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
        FacebookControllerEvent.onLogout += FacebookLogout;
        Singleton<FacebookController>.Instance.debug = UnityEngine.Debug.isDebugBuild;
        // Init runs only when the Facebook controller is not yet initialized, because the
        // singleton can outlive this scene.
        if (!Singleton<FacebookController>.Instance.IsInitialized) {
            Singleton<FacebookController>.Instance.Init();
        }

        versionText.text = Dorretra.Util.Util.GetAppVersion();

        Dorretra.Util.Notification.RegisterNotifications();

        if (!RestaurantAudio.Instance.isInited) {
            Debug.Log("RestaurantAudio not Inited");
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Only the timed steps do work here; the waiting steps are advanced by button clicks,
        // Facebook events and server callbacks.
        switch (sceneStep)
        {
            case SceneStep.Init:
                // With the default 0.5 s and about 33 ms per frame at the 30 fps cap, the opening
                // starts after roughly 15 frames.
                delayOpening -= Time.deltaTime;
                if (delayOpening <= 0) {
                    ChangeSceneStep(SceneStep.Opening);   
                }
                break;
            case SceneStep.Opening:
                // Keeps the video running for the whole Opening step, restarting it if it stops
                // without reaching loopPointReached.
                if (!videoPlayer.isPlaying) {
                    videoPlayer.Play();
                }
                break;
            case SceneStep.WaitPressStart:
                break;
            case SceneStep.CreateAcPopupFadIn:
                // Progress is _aniTime / duration, so with a 0.3 s duration a frame at 0.15 s
                // evaluates 0.5; the last increment can pass the duration, and the exit work in
                // ChangeSceneStep then evaluates exactly 1.
                if(_aniTime < createAcountPopupAni.duration)
                {
                    _aniTime += Time.deltaTime;
                    createAcountPopupAni.EvaluateAnimation(_aniTime / createAcountPopupAni.duration);
                }
                else
                {
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
                break;
        }
    }

    /// <summary>
    /// Does nothing when newStep equals the current step, so repeated calls neither rerun the entry
    /// work nor restart the video or popup.
    /// </summary>
    private void ChangeSceneStep(SceneStep newStep)
    {
        if (sceneStep != newStep) {
            _preSceneStep = sceneStep;

            switch (_preSceneStep) {
                // Leaving Opening stops the video, moves its output to the camera's far plane and
                // hides the opening plane.
                case SceneStep.Opening:
                {
                    if (videoPlayer.isPlaying) {
                        videoPlayer.Stop();
                    }

                    videoPlayer.renderMode = VideoRenderMode.CameraFarPlane;
                    openingPlane.SetActive(false);
                } break;
                case SceneStep.CreateAcPopupFadIn:
                {
                    // Leaving the fade snaps the popup to its final state, whatever the last frame
                    // evaluated.
                    createAcountPopupAni.EvaluateAnimation(1);
                } break;
            }

            sceneStep = newStep;

            switch (sceneStep)
            {
                case SceneStep.Opening:
                {
                    openingPlane.SetActive(true);
                    // Entering Opening shows the plane the video draws on and starts playback.
                    videoPlayer.Play();
                } break;
                case SceneStep.WaitPressStart:
                {
                    // Entering the start screen: the social sign-in, the landing music and the
                    // Spine and Animator motion each start here, and the sign-in and music are
                    // skipped when already active.
                    if (!Singleton<SocialManager>.Instance.isAuthenticate) {
                        Singleton<SocialManager>.Instance.Authenticate(null);
                    }

                    if (!RestaurantAudio.Instance.IsBgmPlaying("landing_bgm")) {
                        RestaurantAudio.Instance.PlayBgm("landing_bgm", 1f, 0f, 0.5f);
                    }

                    foreach (SkeletonGraphic sg in listSkeletonGraphic)
                    {
                        sg.freeze = false;
                    }

                    animator.enabled = true;
                } break;
                case SceneStep.CreateAcPopupFadIn:
                {
                    // Entering the fade shows the popup at the start of its animation before
                    // Update advances it.
                    createAcountPopup.SetActive(true);

                    _aniTime = 0;
                    createAcountPopupAni.EvaluateAnimation(0);
                } break;
            }
        }
    }

    void OnDestroy() 
    {
        FacebookControllerEvent.onInitSuccess -= FacebookInitSuccess;
        FacebookControllerEvent.onInitFailed -= FacebookInitFailed;
        FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
        FacebookControllerEvent.onLogout -= FacebookLogout;
    }

    void VideoEnd(VideoPlayer source)
    {
        ChangeSceneStep(SceneStep.WaitPressStart);
    }

    /// <summary>
    /// Clicks are told apart by the GameObject name of the pressed button.
    /// </summary>
    public void OnButtonClick(Button button)
    {
        switch (button.name)
        {
            case "ImageBg":
            {
                // A tap on the background during the video skips it.
                if (sceneStep == SceneStep.Opening) {
                    ChangeSceneStep(SceneStep.WaitPressStart);
                }
                else if (sceneStep == SceneStep.WaitPressStart)
                {
                    RestaurantAudio.Instance.PlaySound("sound_3");
                    // "-1" is the default when no user id is stored: without a saved account the
                    // account popup is shown, otherwise a login request is sent.
                    string userId = PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, "-1");
                    if (userId == "-1") 
                    {
                        ChangeSceneStep(SceneStep.CreateAcPopupFadIn);
                    }
                    else
                    { 
                        Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_LOGIN, new System.Collections.Generic.Dictionary<string, string>(), this);
                    }
                }
            } break;
            case "ButtonNewAC":
            {
                // Popup buttons act only while the popup waits for a choice; in other steps,
                // including while a request is pending, clicks are ignored.
                if (sceneStep != SceneStep.WaitCreateAcPopupAction) {
                    return;
                }

                // Dropping any Facebook session makes the later API_USER_CREATE reply take its
                // non-Facebook branch, which logs in directly.
                if (Singleton<FacebookController>.Instance.IsLoggedIn) {
                    Singleton<FacebookController>.Instance.Logout();
                }
                // Entering WaitRequestCallback before the confirmation popup opens blocks further
                // popup clicks until the popup is answered.
                ChangeSceneStep(SceneStep.WaitRequestCallback);
                 
                PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;              
                popup.title = SolneNo.Localization.Localization.Get("lbRequestGuestLoginT");
                popup.message = SolneNo.Localization.Localization.Get("lbRequestGuestLoginM");
                popup.textMessage.alignment = TextAnchor.MiddleCenter;
                // The player's answer comes back through OnPopupButtonClick.
                popup.popupResultButton = OnPopupButtonClick;
            } break;
            case "ButtonFacebook":
            {
                if (sceneStep != SceneStep.WaitCreateAcPopupAction) {
                    return;
                }

                // Three cases: an uninitialized controller is initialized; an initialized but
                // logged-out one starts a login, whose success handler sends the token check; an
                // already logged-in one sends the token check now.
                ChangeSceneStep(SceneStep.WaitRequestCallback);

                if (!Singleton<FacebookController>.Instance.IsInitialized) {
                    Singleton<FacebookController>.Instance.Init();
                }
                else if (!Singleton<FacebookController>.Instance.IsLoggedIn) {
                    Singleton<FacebookController>.Instance.LogInWithReadPermissions(); 
                }
                else {
                    Facebook.Unity.AccessToken facebookAccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                    System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                    // The Facebook user id is sent as game_user_token; the reply is handled under
                    // API_USER_CHECK_GAME_USER_TOKEN.
                    dataDic.Add("game_user_token", facebookAccessToken.UserId);
                    Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_CHECK_GAME_USER_TOKEN, dataDic, this);
                }

            } break;
        }
    }

    /// <summary>
    /// Confirm creates an account with a fixed name and language; any other button of the yes/no
    /// popup returns to the account choice.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo)) {
            if (button.name == "ButtonConfirm") {
                System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                dataDic.Add("user_name", "Dorretra");
                dataDic.Add("language", "zh-HK");

                Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_CREATE, dataDic, this);
            }
            else {
                ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
            }
        }
    }

    /// <summary>
    /// Dispatches each reply by its request URL and always returns Continue, whatever the outcome.
    /// </summary>
    Dorretra.Network.RequestCallbackResult Dorretra.Network.IRequestCallBack.ProcessRequestCallback(Dorretra.Network.RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case Dorretra.Network.KCSNetworkAPI.API_USER_CHECK_GAME_USER_TOKEN:
            {
                // A reply counts only with error_code 0 and a data.result field; any other reply
                // drops the Facebook session and returns to the account choice.
                if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null && jsonNode["data"]["result"] != null) {

                    // A negative result creates a new account, and that reply then links the
                    // Facebook token through API_USER_UPDATE_GAME_USER_TOKEN; zero or more
                    // transfers this device to the account tied to the Facebook id.
                    if (jsonNode["data"]["result"].AsInt < 0) {
                        System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                        dataDic.Add("user_name", "Dorretra");
                        dataDic.Add("language", "zh-HK");

                        Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_CREATE, dataDic, this);
                    }
                    else {
                        System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                        dataDic.Add("game_user_token", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
                        dataDic.Add("game_user_access_token", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);

                        Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_TRANSFER_DEVICE_FACEBOOK, dataDic, this);
                    }
                }
                else {
                    if (Singleton<FacebookController>.Instance.IsLoggedIn) {
                        Singleton<FacebookController>.Instance.Logout();
                    }

                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
               
            } break;
            // The reply is not inspected; a login request follows in every case.
            case Dorretra.Network.KCSNetworkAPI.API_USER_UPDATE_GAME_USER_TOKEN:
            {
                System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();

                Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_LOGIN, dataDic, this);
            } break;
            case Dorretra.Network.KCSNetworkAPI.API_USER_TRANSFER_DEVICE_FACEBOOK:
            {
                if (jsonNode["error_code"].AsInt != 0) {
                    // A failed transfer drops the Facebook session and returns to the account choice.
                    if (Singleton<FacebookController>.Instance.IsLoggedIn) {
                        Singleton<FacebookController>.Instance.Logout();
                    }
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                    break;
                }
                // After a transfer the id now held in userData is saved as this device's user, all
                // tutorials are marked done, and a login request follows.
                PlayerPrefs.SetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, Singleton<GameDataManager>.Instance.userData.id.ToString());
                PlayerPrefs.Save();

                Singleton<TutorialManager>.Instance.CompleteAllTutorial();
                
                System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_LOGIN, dataDic, this);
                
            } break;
            case Dorretra.Network.KCSNetworkAPI.API_USER_LOGIN:
            {
                // A data value of -1 means no usable account: the loading popup is closed and the
                // account popup fades in again.
                if (jsonNode["error_code"].AsInt == 0) {
                    if (jsonNode["data"].AsInt != -1) {
                        // A Facebook session whose user id differs from the account's fbId is
                        // ended before the main scene loads.
                        if (Singleton<FacebookController>.Instance.IsLoggedIn && Facebook.Unity.AccessToken.CurrentAccessToken.UserId != Singleton<GameDataManager>.Instance.userData.fbId) {
                            Singleton<FacebookController>.Instance.Logout();
                        }
                        
                        System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();

                        // The completed-achievement list is requested with SocialManager as its
                        // receiver, and the Main scene is loaded at once with the resources
                        // GameDataManager reports.
                        Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_LIST_COMPLETED_ACHIEVEMENT, dataDic, Singleton<SocialManager>.Instance, false, false, false);
                        Singleton<AssetManager>.Instance.ReleaseAndLoadScene("Main", Singleton<GameDataManager>.Instance.GetLoadResourceData());
                    }
                    else
                    {
                        if (PageManager.loadingPopup != null) {
                            PageManager.ClosePopup(PageManager.loadingPopup, 0.3f);
                        }
                        ChangeSceneStep(SceneStep.CreateAcPopupFadIn);
                    }

                }
                else if (sceneStep == SceneStep.WaitRequestCallback) {
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
            } break;
            case Dorretra.Network.KCSNetworkAPI.API_USER_CREATE:
            {
                // A new account's id is saved first, so later launches go straight to login from
                // the start tap.
                if (jsonNode["error_code"].AsInt == 0) {
                    PlayerPrefs.SetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, Singleton<GameDataManager>.Instance.userData.id.ToString());
                    PlayerPrefs.Save();
                    // With Facebook logged in the new account gets the token linked before logging
                    // in; otherwise it logs in right away.
                    if (Singleton<FacebookController>.Instance.IsLoggedIn) {
                        System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                        Facebook.Unity.AccessToken facebookAccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                        dataDic.Add("game_user_token", facebookAccessToken.UserId);
                        dataDic.Add("game_user_access_token", facebookAccessToken.TokenString);

                        Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_UPDATE_GAME_USER_TOKEN, dataDic, this);
                    }
                    else {
                        System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                        Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_LOGIN, dataDic, this);
                    }
                }
                else {
                    ChangeSceneStep(SceneStep.WaitCreateAcPopupAction);
                }
            } break;
        }

        return Dorretra.Network.RequestCallbackResult.Continue;
    }

    private void FacebookInitSuccess()
    {
        _facebookStep = 1;
    }

    private void FacebookInitFailed()
    {
        _facebookStep = -1;
    }

    /// <summary>
    /// Only a login that completes while a request is pending sends the token check; a login in any
    /// other step just records the state.
    /// </summary>
    private void FacebookLoginSuccess()
    {
        _facebookStep = 3;
        switch (sceneStep) {
            case SceneStep.WaitRequestCallback:
            {
                Facebook.Unity.AccessToken facebookAccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                System.Collections.Generic.Dictionary<string, string> dataDic = new System.Collections.Generic.Dictionary<string, string>();
                dataDic.Add("game_user_token", facebookAccessToken.UserId);
                Singleton<RestaurantRequest>.Instance.CallAPI(Dorretra.Network.KCSNetworkAPI.API_USER_CHECK_GAME_USER_TOKEN, dataDic, this);
            }break;
        }
    }

    /// <summary>
    /// A failed login or a logout returns the screen to the account choice.
    /// </summary>
    private void FacebookLoginFailed(string error)
    {
        _facebookStep = 1;
        ChangeSceneStep(LandingScene.SceneStep.WaitCreateAcPopupAction);
    }

    private void FacebookLogout()
    {
        _facebookStep = 1;
        ChangeSceneStep(LandingScene.SceneStep.WaitCreateAcPopupAction);
    }
}
