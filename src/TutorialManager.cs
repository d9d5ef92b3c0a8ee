/*
 * Coordinates the game's tutorials from one singleton. The main tutorial follows tutorialStep from
 * the user data and is chosen by ShowTutorial, while optional feature tutorials are shown once
 * each, tracked by PlayerPrefs flags. LoadTutorial keeps a single tutorial instance under the
 * scene canvas, and the runtime methods forward step control to its TutorialPanel. It also caches
 * localized tutorial text, holds scene objects the tutorials act on, and reports finished steps to
 * the server, whose success response loads the next main tutorial.
 */
using UnityEngine;
using Dorretra.Network;
using SimpleJSON;
using System.Collections.Generic;
using SolneNo.Localization;
using SolneNo;

public class TutorialManager : Singleton<TutorialManager> ,IRequestCallBack
{
    /// <summary>
    /// Feature flags are stored under this prefix plus the enum's number, e.g. Ranking uses key
    /// "TUTORIAL_FEATURE_3"; 1 means seen, while 0 or a missing key means not yet.
    /// </summary>
    private const string TUTORIAL_FEATURE_PREFIX = "TUTORIAL_FEATURE_";
    private GameObject _tutorialGo;
    public MainScene mainScene;
    private RectTransform _rtCanvas;
    /// <summary>
    /// Resolved on first use and then cached: mainScene's canvas when one is assigned, otherwise
    /// the object named "Canvas".
    /// </summary>
    public RectTransform rtCanvas {
        get {
            if(_rtCanvas == null){
                if (mainScene != null) {
                    _rtCanvas = mainScene.rtCanvas;
                }
                else{
                    _rtCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
                }
            }
            return _rtCanvas;
        }
    }
    public bool needBlockInput;
    private Dictionary<string , string> _dictLanguageData;
    private FacilityDecoration facilityDecoration;
    private SupplierUnit supplierUnit;
    private MissionPage missionPage;
    private LuckyDrawPage luckyDrawPage;
    /// <summary>
    /// Read live from the user data on every access, so it reflects step changes made elsewhere
    /// without being stored here.
    /// </summary>
    public int tutorialStep {
        get{
            return GameDataManager.Instance.userData.tutorialStep;
        }
    }
    /// <summary>
    /// Language the cached text was loaded for; GetTutorialLocalizeText reloads when it differs
    /// from the current language.
    /// </summary>
    private string tutLanguage = string.Empty;

    /// <summary>
    /// Values match the integer tutorialStep; End marks the main tutorial as finished.
    /// </summary>
    public enum TutorialStep
    {
        Name = 0,
        Shop = 1,
        Supplier = 2,
        Facility = 3,
        Mission = 4,
        LuckyDraw = 5,
        Staff = 6,
        End = 7
    }
    public enum TutorialFeature
    {
        LevelUp = 0,
        Transaction = 1,
        CarMission = 2,
        Ranking = 3,
        FriendMissionPartOne = 4,
        FriendMissionPartTwo = 5
    }
    public void CompleteAllTutorial(){
        // Marks every feature as seen, saving after each one; it does not change the main
        // tutorialStep.
        var enumValues = System.Enum.GetValues(typeof(TutorialManager.TutorialFeature));
        foreach(TutorialManager.TutorialFeature item in enumValues){
            FinishTutorialFeature(item);
        }
    }
    public void ClearLanguageData() {
        if (_dictLanguageData != null) {
            _dictLanguageData.Clear();
        }
    }
    public void ShowTutorial() {
        string path = "Prefabs/Tutorial/";
        // Builds a Resources path such as "Prefabs/Tutorial/TutorialShop"; End or any unlisted
        // value returns without touching the current tutorial.
        switch (tutorialStep)
        {
            case (int)TutorialStep.Name:
                path += "TutorialName";
                break;
            case (int)TutorialStep.Shop:
                path += "TutorialShop";
                break;
            case (int)TutorialStep.Supplier:
                path += "TutorialSupplier";
                break;
            case (int)TutorialStep.Facility:
                path += "TutorialFacility";
                break;
            case (int)TutorialStep.Mission:
                path += "TutorialMission";
                break;
            case (int)TutorialStep.LuckyDraw:
                path +="TutorialLuckyDraw";
                break;
            case (int)TutorialStep.Staff:
                path +="TutorialStaff";
                break;
            default:
                return;
        }
        LoadTutorial(path);
    }
    public void ShowTutorialByFeature(TutorialFeature feature) {
        // Only an unseen feature is loaded; showing it does not set the flag, which
        // FinishTutorialFeature or UpdateTutorialFeatureStatus has to do.
        if (PlayerPrefs.GetInt(TUTORIAL_FEATURE_PREFIX + (int)feature,0) == 0) {
            string path = "Prefabs/Tutorial/";
            switch (feature)
            {
                case TutorialFeature.LevelUp:
                    path +="TutorialLevelUp";
                    break;
                case TutorialFeature.Transaction:
                    path +="TutorialTransaction";
                    break;
                case TutorialFeature.CarMission:
                    path +="TutorialCarMission";
                    break;
                case TutorialFeature.Ranking:
                    path +="TutorialRanking";
                    break;
                case TutorialFeature.FriendMissionPartOne:
                    path +="TutorialFriendMissionPartOne";
                    break;
                case TutorialFeature.FriendMissionPartTwo:
                    path +="TutorialFriendMissionPartTwo";
                    break;
                default:
                    return;
            }
            LoadTutorial(path);
        }
    }
    public int GetTutorialFeatureStatus(TutorialFeature feature) {
        return PlayerPrefs.GetInt(TUTORIAL_FEATURE_PREFIX + (int)feature,0);
    }
    public void UpdateTutorialFeatureStatus(TutorialFeature feature){
        // Unlike FinishTutorialFeature this does not call PlayerPrefs.Save, so the flag reaches
        // disk on a later save or when the application quits.
        PlayerPrefs.SetInt(TUTORIAL_FEATURE_PREFIX + (int)feature,1);
    }
    public void LoadTutorial(string path) {
        // Only one tutorial is kept at a time; the old one is destroyed first, though Unity
        // removes it only at the end of the frame.
        if (_tutorialGo != null) {
            GameObject.Destroy(_tutorialGo);
            _tutorialGo = null;
        }
        // Always true at this point, since the block above clears the reference.
        if (_tutorialGo == null) {
            _tutorialGo = Instantiate(Resources.Load(path)) as GameObject;
        }
        // Parents to the object named "Canvas" rather than rtCanvas; passing false keeps the
        // prefab's own anchors and offsets relative to the new parent.
        _tutorialGo.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").GetComponent<RectTransform>(),false);
    }

    public void FinishTutorialFeature(TutorialFeature feature) {
        PlayerPrefs.SetInt(TUTORIAL_FEATURE_PREFIX + (int)feature,1);
        PlayerPrefs.Save();
    }

    #region 運作時期的教學
    //教學到下一步
    public void TutorialNext() {
        // Does nothing without a live tutorial and only logs when it has no TutorialPanel; the
        // next two forwarding methods follow the same pattern.
        if (_tutorialGo != null) {
            if (_tutorialGo.GetComponent<TutorialPanel>() != null) {
                _tutorialGo.GetComponent<TutorialPanel>().TutorialNext();
            }
            else{
                Debug.Log("get null");
            }
        }
    }
    //跳教學步驟
    public void TutorialSetStep(int step) {
        // The step number is passed on unchecked; its meaning is left to the panel.
        if (_tutorialGo != null) {
            if (_tutorialGo.GetComponent<TutorialPanel>() != null) {
                _tutorialGo.GetComponent<TutorialPanel>().TutorialSetStep(step);
            }
            else{
                Debug.Log("get null");
            }
        }
    }
    //讓教學介面可以放到自己指定的位置
    public void SetNoticeBoxPosition(Vector2 position) {
        if (_tutorialGo != null) {
            if (_tutorialGo.GetComponent<TutorialPanel>() != null) {
                _tutorialGo.GetComponent<TutorialPanel>().SetNoticeBoxPosition(position);
            }
            else{
                Debug.Log("get null");
            }
        }
    }
    //將教學放到最上層
    public void OrderToTop() {
        // As last sibling the tutorial is drawn above the canvas's other children.
        if (_tutorialGo != null) {
            _tutorialGo.transform.SetAsLastSibling();
        }
    }
    //取得當前步驟
    public int CurrentStep() {
        // Returns -1 when there is no tutorial or it has no TutorialPanel, so callers must read -1
        // as no step.
        if (_tutorialGo != null) {
            if (_tutorialGo.GetComponent<TutorialPanel>() != null) {
                return _tutorialGo.GetComponent<TutorialPanel>().CurrentStep();
            }
            else{
                Debug.Log("get null");
                return -1;
            }
        }
        else{
            return -1;
        }
    }
    //是不是結束
    public bool IsTutorial() {
        // Any value other than End counts as in progress, including numbers beyond the enum.
        if (tutorialStep == (int)TutorialStep.End) {
            return false;
        }
        return true;
    }
    #endregion

    #region 文字
    //取得運作時期的T
    public string GetTutorialLocalizeText(string key) {
        // Reloads when the language changed, nothing is cached yet or the key is missing, so each
        // lookup of an unknown key loads the asset again. The dictionary is copied, so
        // ClearLanguageData empties only the cache and the next lookup refills it.
        if (tutLanguage != Localization.language || _dictLanguageData == null || _dictLanguageData.Count == 0 || !_dictLanguageData.ContainsKey(key)) {
            LanguageData languageDate = Resources.Load("Localization/TutorialLanguageData") as LanguageData;
            if (languageDate != null) {
                tutLanguage = Localization.language;
                _dictLanguageData = new Dictionary<string,string>(languageDate.GetDictionary(tutLanguage));
            }
        }
        if (_dictLanguageData != null && _dictLanguageData.ContainsKey(key)) {
            return _dictLanguageData[key];
        }
        else{
            // An unknown key is returned unchanged, so missing text shows as its key.
            return key;
        }
    }
    #endregion

    #region 教學相關
    public void TutorialCreateSupplierUnit() {
        // Requires mainScene to be assigned; the fixed production data, with supplier index 2, is
        // handed to the unit controller to spawn the tutorial supplier.
        ProductionData productionData = new ProductionData(10020, 0, 0, 10, -1);
        productionData.supplierIndex = 2;
        mainScene.mapController.unitController.CreateTutorialSupplierUnit(productionData);
    }
    public void SetTutorialFacilityDecoration(FacilityDecoration _facilityDecoration) {
        // The Set methods here register scene objects as they appear; the matching Tutorial calls
        // do nothing until one is registered.
        facilityDecoration = _facilityDecoration;
    }
    public void TutorialCreateFacilityCollectItem() {
        if (facilityDecoration != null) {
            facilityDecoration.TutorialCreateCollectItem();
        }
    }
    public void SetTutorialSupplierUnit(SupplierUnit _supplierUnit) {
        supplierUnit = _supplierUnit;
    }
    public SupplierUnit GetTutorialSupplierUnit() {
        return supplierUnit;
    }
    public void SetTutorialMissionPage(MissionPage _missionPage) {
        missionPage = _missionPage;
    }
    public void TutorialSetMissionData(int step) {
        if (missionPage != null) {
            // The coroutine runs on this manager, not on the mission page.
            StartCoroutine(missionPage.UpdateTutorialContent(step));
        }
    }
    public void SetTutorialLuckyDrawPage(LuckyDrawPage _luckyDrawPage) {
        luckyDrawPage = _luckyDrawPage;
    }
    public void TutorialSetLuckyDrawResultData(LuckyDrawResultData resultData) {
        if (luckyDrawPage != null) {
            luckyDrawPage.SetLuckyDrawResultData(resultData);
        }
    }
    #endregion

    #region 調用API
    public void FinishTutorialStep(int step) {
        Dictionary<string,string> dict = new Dictionary<string, string>();
        string url = "https://game-server.example/api/tutorial/complete";
        // The server receives the step after the one given, e.g. finishing Shop (1) sends "2";
        // this object is passed as the request callback, and ProcessRequestCallback below matches
        // the same URL.
        dict.Add("step",(++step).ToString());
        RestaurantRequest.Instance.CallAPI(url,dict,this,true,true,true);
    }
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) {
        // Only the tutorial-complete request is handled; any other URL falls through and still
        // returns Continue.
        switch (request.url)
        {
            case "https://game-server.example/api/tutorial/complete":
            // Nothing happens unless error_code is 0 and data is present.
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null) {
                // Steps below LuckyDraw open their next tutorial straight away, using tutorialStep
                // as it stands when the response arrives.
                if (tutorialStep < (int)TutorialStep.LuckyDraw) {
                    ShowTutorial();
                }
                // When the step now reads Supplier, the map controller is told the shop step is
                // done.
                if (tutorialStep == (int)TutorialStep.Supplier && mainScene != null) {
                    mainScene.mapController.FinishTutorialStepShop();
                }
                // A draw_result in the response is passed to the registered lucky draw page;
                // without a registered page it is dropped.
                if (jsonNode["data"]["draw_result"] != null) {
                    LuckyDrawResultData resultData = new LuckyDrawResultData(jsonNode["data"]["draw_result"]);
                    TutorialSetLuckyDrawResultData(resultData);
                }
            }
            break;
        }
        return RequestCallbackResult.Continue;
    }
    #endregion
}
