/*
 * Renders one daily-mission row. Assigning dailyMissionData colours the row by mission id, writes
 * its title, description and progress, enables claiming once the goal is reached, and adds one
 * reward icon per reward. Start fills child references by path only when they were left empty in
 * the inspector. Clicks are passed back to the owner through callback, together with this row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionItem : MonoBehaviour
{
    [SerializeField]
    public Image imageBg;
    [SerializeField]
    public Image imageLine;
    [SerializeField]
    public Image imageRequirementBg;
    [SerializeField]
    public Image imageProgressBg;
    [SerializeField]
    public Transform rewardContent;
    [SerializeField]
    public Slider sliderProgressBar;
    [SerializeField]
    public Text textTitle;
    [SerializeField]
    public Text textRequirement;
    [SerializeField]
    public Text textProgress;
    [SerializeField]
    public Button buttonClaim;
    [SerializeField]
    public GameObject rewardItemGo;
    /// <summary>
    /// Receives this row and the clicked button; when it is null, clicks are dropped.
    /// </summary>
    public System.Action<DailyMissionItem, Button> callback;

    /// <summary>
    /// Six colour pairs, one per mission id 1–6, written as 0–255 channel values divided by 255 to
    /// fit Unity's 0–1 range. The Bg colour tints the row background; the Sup colour tints the
    /// line, the two panels and the title.
    /// </summary>
    private Color colorOrangeSup = new Color(221.0f / 255.0f, 107.0f / 255.0f, 62.0f / 255.0f);
    private Color colorOrangeBg = new Color(234.0f / 255.0f, 156.0f / 255.0f, 115.0f / 255.0f);
    private Color colorYellowSup = new Color(210.0f / 255.0f, 150.0f / 255.0f, 38.0f / 255.0f);
    private Color colorYellowBg = new Color(1.0f, 181.0f / 255.0f, 115.0f / 255.0f);
    private Color colorRedSup = new Color(229.0f / 255.0f, 103.0f / 255.0f, 124.0f / 255.0f);
    private Color colorRedBg = new Color(246.0f / 255.0f, 145.0f / 255.0f, 145.0f / 255.0f);
    private Color colorGreenSup = new Color(0.0f, 139.0f / 255.0f, 63.0f / 255.0f);
    private Color colorGreenBg = new Color(178.0f / 255.0f, 206.0f / 255.0f, 175.0f / 255.0f);
    private Color colorBlueSup = new Color(23.0f / 255.0f, 135.0f / 255.0f, 1.0f);
    private Color colorBlueBg = new Color(171.0f / 255.0f, 205.0f / 255.0f, 244.0f / 255.0f);
    private Color colorPurpleSup = new Color(221.0f / 255.0f, 107.0f / 255.0f, 193.0f / 255.0f);
    private Color colorPurpleBg = new Color(226.0f / 255.0f, 176.0f / 255.0f, 226.0f / 255.0f);

    private DailyMissionData _dailyMissionData;

    public DailyMissionData dailyMissionData
    {
        get
        {
            return _dailyMissionData;
        }

        set
        {
            // Null is ignored. Each non-null assignment redraws at once, so the referenced
            // components must already exist, coming from the inspector if this runs before Start.
            if (value != null)
            {
                _dailyMissionData = value;
                UpdateContent();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (imageBg == null)
        {
            // Falls back to the Image on this object itself.
            imageBg = GetComponent<Image>();
        }

        if (imageLine == null)
        {
            imageLine = transform.Find("ImageLine").GetComponent<Image>();
        }

        if (imageRequirementBg == null)
        {
            imageRequirementBg = transform.Find("ImageRequirementBg").GetComponent<Image>();
        }

        if (imageProgressBg == null)
        {
            imageProgressBg = transform.Find("ImageProgressBg").GetComponent<Image>();
        }

        if (rewardContent == null)
        {
            rewardContent = transform.Find("RewardContent");
        }

        if (sliderProgressBar == null)
        {
            sliderProgressBar = transform.Find("SliderProgressBarBg").GetComponent<Slider>();
        }

        if (textTitle == null)
        {
            textTitle = transform.Find("TextTitle").GetComponent<Text>();
        }

        if (textRequirement == null)
        {
            textRequirement = transform.Find("ImageRequirementBg/TextRequirement").GetComponent<Text>();
        }

        if (textProgress == null)
        {
            textProgress = transform.Find("ImageProgressBg/TextProgress").GetComponent<Text>();
        }

        if (buttonClaim == null)
        {
            // The lookup path spells ButtonCliam, so the child must carry that exact name.
            buttonClaim = transform.Find("ButtonCliam").GetComponent<Button>();
        }

        // Resets the transform so the row shows upright and unscaled under its parent.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    private void UpdateContent()
    {
        if (_dailyMissionData != null)
        {
            // Ids outside 1–6 leave the row's current colours unchanged.
            switch (_dailyMissionData.id)
            {
                case 1:
                    imageBg.color = colorOrangeBg;
                    imageProgressBg.color = imageRequirementBg.color = imageLine.color = textTitle.color = colorOrangeSup;
                    break;

                case 2:
                    imageBg.color = colorYellowBg;
                    imageProgressBg.color = imageRequirementBg.color = imageLine.color = textTitle.color = colorYellowSup;
                    break;

                case 3:
                    imageBg.color = colorRedBg;
                    imageProgressBg.color = imageRequirementBg.color = imageLine.color = textTitle.color = colorRedSup;
                    break;

                case 4:
                    imageBg.color = colorGreenBg;
                    imageProgressBg.color = imageRequirementBg.color = imageLine.color = textTitle.color = colorGreenSup;
                    break;

                case 5:
                    imageBg.color = colorBlueBg;
                    imageProgressBg.color = imageRequirementBg.color = imageLine.color = textTitle.color = colorBlueSup;
                    break;

                case 6:
                    imageBg.color = colorPurpleBg;
                    imageProgressBg.color = imageRequirementBg.color = imageLine.color = textTitle.color = colorPurpleSup;
                    break;

                default:
                    break;
            }

            textTitle.text = _dailyMissionData.name;
            textRequirement.text = _dailyMissionData.description;
            // For progress 3 and amount 5 this shows 3/5 and sets the slider to 0.6.
            textProgress.text = _dailyMissionData.progress.ToString() + "/" + _dailyMissionData.amount.ToString();
            sliderProgressBar.value = (float)_dailyMissionData.progress / (float)_dailyMissionData.amount;
            // Claiming needs progress exactly equal to amount.
            buttonClaim.interactable = _dailyMissionData.progress == _dailyMissionData.amount;

            // Each reward becomes an icon cloned from rewardItemGo and parented to rewardContent
            // without keeping its world position.
            foreach (RewardData d in _dailyMissionData.listRewardData)
            {
                RewardItem rewardItem = Instantiate(rewardItemGo).GetComponent<RewardItem>();
                rewardItem.rewardData = d;
                rewardItem.transform.SetParent(rewardContent, false);
            }
        }
    }

    /// <summary>
    /// Forwards a button click in the row, along with this row, so the owner can act on it.
    /// </summary>
    public void OnButtonClick(Button button)
    {
        if (callback != null)
        {
            callback(this, button);
        }
    }
}
