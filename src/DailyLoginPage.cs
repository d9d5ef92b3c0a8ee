/*
 * Builds the daily-login page from a DailyLoginData. Assigning the data rebuilds one
 * DailyLoginItem per day under the scroll content and records in PlayerPrefs that the page was
 * shown today. The Back button only closes the page after the current day's item has finished its
 * animation and called SetPlayedFinish.
 */
using Dorretra.Network;
using SolneNo.UI_Page;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyLoginPage : SubPage
{
    [SerializeField]
    public Transform content;
    [SerializeField]
    public GameObject dailyLoginItemGo;
    /// <summary>
    /// Only SetPlayedFinish sets this; while it is false the Back button does nothing, and if no
    /// day equals progress it is never set.
    /// </summary>
    private bool playedFinish = false;

    private DailyLoginData _dailyLoginData;
    public DailyLoginData dailyLoginData
    {
        get
        {
            return _dailyLoginData;
        }

        set
        {
            // Null assignments are ignored, keeping the previous data and the items already shown.
            if (value != null)
            {
                _dailyLoginData = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (content == null)
        {
            // Fallback path, used only when content is not set in the inspector.
            content = transform.Find("ImageBg/ScrollView/Viewport/Content");
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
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
            case "ButtonBack":
                // Back is ignored until an item's finish animation reports completion.
                if (playedFinish)
                {
                    ClosePage(PageTransitionAniType.PlayTogether);
                }
                break;

            default:
                break;
        }
    }

    IEnumerator UpdateContent()
    {
        // Destroy is deferred to the end of the frame, so the yield below lets the old items go
        // before new ones are added.
        foreach (Transform item in content)
        {
            Destroy(item.gameObject);
        }

        yield return 0;

        if (_dailyLoginData != null)
        {
            // Items are created in the dictionary's enumeration order, which sets their order
            // under content.
            foreach (KeyValuePair<int, List<DailyLoginRewardData>> kv in _dailyLoginData.dictDailyLoginRewardData)
            {
                List<DailyLoginRewardData> listDailyLoginRewardData = kv.Value;
                int day = kv.Key;

                DailyLoginItem dailyLoginItem = Instantiate(dailyLoginItemGo).GetComponent<DailyLoginItem>();
                dailyLoginItem.UpdateContent(_dailyLoginData.progress, day, listDailyLoginRewardData);
                dailyLoginItem.transform.SetParent(content, false);
                // Assigned just after UpdateContent has started PlayFinish, still well before that
                // 1.7 s sequence completes.
                dailyLoginItem.callback = SetPlayedFinish;
            }

            // Keyed by the data id, these store a flag of 1 and today's day of the month (1–31),
            // so together they record that this page was shown on that day.
            PlayerPrefs.SetInt("DailyLoginNotShowToday_" + _dailyLoginData.id.ToString(), 1);
            PlayerPrefs.SetInt("DailyLoginNotShowTodayDate_" + _dailyLoginData.id.ToString(), System.DateTime.Now.Day);
            PlayerPrefs.Save();
        }

        yield return 0;
    }

    public void SetPlayedFinish()
    {
        playedFinish = true;
    }
}
