/*
 * Runs the daily mission page. Each mission gets an idle card and, until it is claimed, a list
 * entry whose button asks the server for the reward. A successful reply plays the animator state
 * whose enum number equals the mission id. The animation's "FinishDailyMission" event then reveals
 * the idle card and destroys the entry. _tempDailyMissionItem carries the entry being claimed from
 * the click, through the reply, to that event. Once no mission is unclaimed, the page plays
 * Complete, shows the all-completed text and decides whether closing the page opens the rating
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// Values 1 to 6 line up with mission ids, so an id casts straight to its card state; the names
    /// are passed to Animator.Play as state names.
    /// </summary>
    public enum AnimatorState
    {
        OrangeCard = 1,
        YellowCard = 2,
        RedCard = 3,
        GreenCard = 4,
        BlueCard = 5,
        PurpleCard = 6,
        Reset = 7,
        Complete = 8
    }

    public Transform content;
    public Animator animator;
    public Text textAllCompleted;
    public GameObject dailyMissionItemGo;
    /// <summary>
    /// Both lists are indexed by mission id minus one, so ids are expected to run from 1 up to the
    /// list length.
    /// </summary>
    public List<Text> listAnimCardTitle;
    public List<Transform> listIdleCardTrans;

    public AnimationCallback animationCallback;

    DailyMissionItem _tempDailyMissionItem;
    /// <summary>
    /// Set by CheckShowRatingPopup and read in OnDestroy, so the popup appears when the page closes
    /// rather than at completion.
    /// </summary>
    bool _showRatingPopup;

    protected override void Awake()
    {
        base.Awake();

        if (content == null)
        {
            content = transform.Find("ImageBg/ScrollView/Viewport/Content");
        }
    }

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();

        if (Singleton<GameDataManager>.Instance.userData != null)
        {
            // The coroutine's first step only clears the list and yields, so textAllCompleted is
            // resolved and hidden below before the coroutine can show it.
            StartCoroutine(UpdateContent());
        }

        if (textAllCompleted == null)
        {
            textAllCompleted = transform.Find("ImageBg/AllCompleted").GetComponent<Text>();
        }
        textAllCompleted.gameObject.SetActive(false);

        if (animationCallback == null)
        {
            animationCallback = transform.Find("DailyMissionMachine").GetComponent<AnimationCallback>();
        }

        _showRatingPopup = false;
        // Without this hookup, finished claim animations never reach OnAnimationEvent and the
        // entry is never removed.
        animationCallback.eventCallback = OnAnimationEvent;
    }

    protected override void OnDestroy()
    {
        // show rating popup when close Daily Mission page
        if (_showRatingPopup)
        {
            ((MainScene)Singleton<PageManager>.Instance.currMainPage).ShowRatingPopup();
        }

        base.OnDestroy();
    }

    // Update is called once per frame
    protected override void Update ()
    {
        base.Update();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonBack":
            {
                ClosePage(PageTransitionAniType.PlayTogether);
            }
                break;
            default:
            {          
                break;
            }
        }
    }

    IEnumerator UpdateContent()
    {
        // Destroy is deferred to the end of the frame, so the yield below lets the old entries go
        // before new ones are added.
        foreach (Transform t in content)
        {
            Destroy(t.gameObject);
        }
        yield return 0;

        List<DailyMissionData> listDailyMissionData = new List<DailyMissionData>();
        listDailyMissionData.AddRange(Singleton<GameDataManager>.Instance.userData.listDailyMission);
        // false sorts before true, so missions with canClaim set come first; List.Sort is not
        // stable, so order within each group is not guaranteed.
        listDailyMissionData.Sort((DailyMissionData a, DailyMissionData b)=>{return (!a.canClaim).CompareTo(!b.canClaim);});
        foreach (DailyMissionData data in listDailyMissionData)
        {
            listAnimCardTitle[data.id-1].text = data.name;

            // idle card
            Transform t = listIdleCardTrans[data.id-1];
            Text title = t.Find("ImageBg/TextCardTitle").GetComponent<Text>();
            title.text = data.name;
            t.gameObject.SetActive(data.isClaimed);

            // entry
            if (!data.isClaimed)
            {
                DailyMissionItem item = Instantiate(dailyMissionItemGo).GetComponent<DailyMissionItem>();
                item.dailyMissionData = data;
                item.transform.SetParent(content, false);
                item.callback = OnDailyMissionItemButtonClick;
            }
        }

        if (Singleton<GameDataManager>.Instance.userData.listDailyMission.Count((DailyMissionData data) => !data.isClaimed) == 0)
        {
            textAllCompleted.gameObject.SetActive(true);
        }

        yield return 0;
    }

    public void OnDailyMissionItemButtonClick(DailyMissionItem dailyMissionItem, Button button)
    {
        PageBtnClick(button);

        Dictionary<string, string> postData = new Dictionary<string, string>();
        string url = string.Empty;
        if (dailyMissionItem.dailyMissionData != null)
        {
            url = "https://restaurant-game.example/api/user/get-daily-mission-reward";
            postData.Add("daily_mission_id", dailyMissionItem.dailyMissionData.id.ToString());
        }
        Singleton<RestaurantRequest>.Instance.CallAPI(url, postData, this, true, true, true);

        _tempDailyMissionItem = dailyMissionItem;
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        if (request.url == "https://restaurant-game.example/api/user/get-daily-mission-reward")
        {
            if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null)
            {
                // Example: mission id 3 casts to AnimatorState.RedCard, so the "RedCard" state
                // plays. Any other reply plays nothing and leaves the entry in place.
                animator.Play(((AnimatorState)_tempDailyMissionItem.dailyMissionData.id).ToString());
            }
        }

        return RequestCallbackResult.Continue;
    }

    public void OnAnimationEvent(string param, GameObject gameObject)
    {
        if (param == "FinishDailyMission")
        {
            Transform t = listIdleCardTrans[_tempDailyMissionItem.dailyMissionData.id-1];
            t.gameObject.SetActive(true);
            Destroy(_tempDailyMissionItem.gameObject);
            _tempDailyMissionItem = null;

            // Counts from the shared userData, so completion is only detected once that data marks
            // this mission claimed.
            if (Singleton<GameDataManager>.Instance.userData.listDailyMission.Count((DailyMissionData data) => !data.isClaimed) == 0)
            {
                animator.Play(AnimatorState.Complete.ToString());
                textAllCompleted.gameObject.SetActive(true);
                CheckShowRatingPopup();
            }
        }
    }

    void CheckShowRatingPopup()
    {
        int date = PlayerPrefs.GetInt("RatingPopupNotShowTodayDate");
        int show = PlayerPrefs.GetInt("RatingPopupNotShowToday");
        // PlayerPrefs.GetInt gives 0 for missing keys, so the popup is wanted unless the stored
        // day equals today's day of month and the flag is 1. Example: stored 14 and 1 gives false
        // on the 14th and true on the 15th.
        _showRatingPopup = !(date == DateTime.Now.Day && show == 1);
    }
}
