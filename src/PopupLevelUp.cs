/*
 * Celebrates a level-up using every queued LevelUpData in GameDataManager.listLevelUp. It sums
 * their rewards into currency icons and lists the items they unlock. It draws the new level with
 * digit sprites looked up by field name. Start plays the tutorial and a sound, and builds the
 * content once. UpdateContent then empties the queue, so the same level-ups are not shown twice.
 */
using System.Collections.Generic;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevelUp : PopupPage
{
    /// <summary>
    /// Digit sprites are fetched by reflection through the name pattern "number" + digit +
    /// "Sprite", so these field names must keep exactly this form.
    /// </summary>
    public Sprite number1Sprite;
    public Sprite number2Sprite;
    public Sprite number3Sprite;
    public Sprite number4Sprite;
    public Sprite number5Sprite;
    public Sprite number6Sprite;
    public Sprite number7Sprite;
    public Sprite number8Sprite;
    public Sprite number9Sprite;
    public Sprite number0Sprite;
    public Transform rewardContent;
    public Transform unlockContent;
    public Image imageHundreds;
    public Image imageTens;
    public Image imageUnits;
    public Button btnShare;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        TutorialManager.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.LevelUp);
        UpdateContent();
        RestaurantAudio.Instance.PlaySound("sound_12");
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void UpdateContent()
    {
        // The share button can be used only while FacebookController reports a logged-in user.
        btnShare.interactable = FacebookController.Instance.IsLoggedIn;

        UserData userData = GameDataManager.Instance.userData;

        // Several levels can be gained at once, so rewards of the same currency key are added
        // together. For example, 100 coin from one level and 150 from the next become a single
        // icon showing 250.
        Dictionary<string, int> dicReward = new Dictionary<string, int>();
        foreach (LevelUpData levelUpData in GameDataManager.Instance.listLevelUp)
        {
            foreach (KeyValuePair<string, int> kv in levelUpData.dicReward)
            {
                if (dicReward.ContainsKey(kv.Key) == true)
                {
                    dicReward[kv.Key] += kv.Value;
                }
                else
                {
                    dicReward.Add(kv.Key, kv.Value);
                }
            }
        }
        foreach (KeyValuePair<string, int> kv in dicReward)
        {
            IconBase iconBase = (Instantiate(AssetManager.Instance.GetObjectByName("IconBase") as GameObject) as GameObject).GetComponent<IconBase>();
            iconBase.sprite = CurrencyData.GetSpriteByType(CurrencyData.GetTypeByString(kv.Key));
            iconBase.needBackground = true;
            iconBase.SetSize(100, 100);
            if(kv.Key == "real_coin")
            {
                // Real-coin icons get a size delta of -20, -20 on top of the 100x100 size the
                // other reward icons use.
                iconBase.SetIconSizeDelta(-20, -20);
            }
            iconBase.SetAmount(kv.Value);
            iconBase.transform.SetParent(rewardContent, false);
        }

        // The unlock sprites are read before listLevelUp is cleared below, because they come from
        // the same queue.
        List<Sprite> listUnlockItemSprite = GameDataManager.Instance.GetUnlockItemSpriteByLevelUpData(GameDataManager.Instance.listLevelUp);
        foreach (Sprite sprite in listUnlockItemSprite)
        {
            IconBase iconBase = (Instantiate(AssetManager.Instance.GetObjectByName("IconBase") as GameObject) as GameObject).GetComponent<IconBase>();
            iconBase.sprite = sprite;
            iconBase.needBackground = true;
            iconBase.isNew = true;
            iconBase.SetSize(100, 100);
            iconBase.transform.SetParent(unlockContent, false);
        }

        // The digits come from the level by integer math. Level 47 gives hundreds 0, tens 4 and
        // units 7. The hundreds image is then hidden because 47 < 100, and the tens and units
        // images are shown.
        imageHundreds.sprite = (Sprite)this.GetType().GetField("number" + userData.level / 100 + "Sprite").GetValue(this);
        imageTens.sprite = (Sprite)this.GetType().GetField("number" + userData.level % 100 / 10 + "Sprite").GetValue(this);
        imageUnits.sprite = (Sprite)this.GetType().GetField("number" + userData.level % 10 + "Sprite").GetValue(this);
        imageHundreds.gameObject.SetActive(userData.level >= 100);
        imageTens.gameObject.SetActive(userData.level >= 10);
        imageUnits.gameObject.SetActive(userData.level >= 1);

        // Clearing the queue means a second call to UpdateContent would add no rewards or unlocks.
        GameDataManager.Instance.listLevelUp.Clear();
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        if (popupResultButton != null)
        {
            popupResultButton(this, button);
        }
    }
}
