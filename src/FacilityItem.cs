/*
 * Displays one recipe row: name, output icon and amount, stock, skill-adjusted duration, lock
 * state, and up to six ingredient slots with owned/required counts. Setting recipeData rebuilds
 * the whole row through UpdateContent. Each broadcast user-data update runs RefreshContent, which
 * only refreshes stock and ingredient counts. Both passes recompute canOrder, which stays true
 * only when every ingredient is owned in the required amount. OnButtonClick hands the recipe and
 * this row to callback. UI references missing from the Inspector are looked up in Start, so they
 * must be resolved before recipeData is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SolneNo.UI_Page;

public class FacilityItem : MonoBehaviour
{
    public GameObject iconBase;
    public Transform lockContent;
    public Text textName;
    public Transform iconBasePlaceHolder;
    public Text textQuantity;
    public Text textStockQuantity;
    public Text textDuration;
    public Text textUnlockLv;
    public Button buttonOrder;
    public Transform requirementContent;

    IconBase _iconBase;

    RecipeData _recipeData;
    public RecipeData recipeData
    {
        get
        {
            return _recipeData;
        }
        set
        {
            _recipeData = value;
            UpdateContent();
        }
    }
    /// <summary>
    /// Seconds after skills, as returned by GetAfterSkillRecipeDuration; compared with the recipe's
    /// base duration for colouring.
    /// </summary>
    public int duration;

    public Action<RecipeData, FacilityItem> callback;

    public bool canOrder = true;

    void Awake()
    {
        // The static event holds a reference to this row until OnDestroy unsubscribes; without
        // that, a destroyed row would still be called.
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
    }

    // Use this for initialization
    void Start ()
    {
        if (iconBase == null)
        {
            // Loaded from Resources only when no prefab is assigned; UpdateContent instantiates
            // it.
            iconBase = Resources.Load("Prefabs/Other/IconBase") as GameObject;
        }
        
        if (lockContent == null)
        {
            lockContent = transform.Find("LockContent");
        }

        if (textName == null)
        {
            textName = transform.Find("TextName").GetComponent<Text>();
        }

        if (iconBasePlaceHolder == null)
        {
            iconBasePlaceHolder = transform.Find("IconGroup/IconBasePlaceHolder");
        }

        if (textQuantity == null)
        {
            textQuantity = transform.Find("TextQuantity").GetComponent<Text>();
        }

        if (textStockQuantity == null)
        {
            textStockQuantity = transform.Find("TextStockQuantity").GetComponent<Text>();
        }          

        if (textDuration == null)
        {
            textDuration = transform.Find("DurationContent/TextDuration").GetComponent<Text>();
        }
        
        if (textUnlockLv == null)
        {
            // Reads from lockContent, so it has to run after the lockContent lookup above.
            textUnlockLv = lockContent.Find("Text").GetComponent<Text>();
        }
        
        if (buttonOrder == null)
        {
            buttonOrder = transform.Find("ButtonOrder").GetComponent<Button>();
        }

        if (requirementContent == null)
        {
            requirementContent = transform.Find("RequirementContent");
        }

        // force Item UI to standard
        transform.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        transform.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update ()
    {
    }

    void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
    }

    void OnUserDataUpdate(UserData userData)
    {
        // Needs recipeData to be set already, since RefreshContent reads it directly.
        RefreshContent();
    }

    void UpdateContent()
    {
        // Slots are named Image1 to Image6 and numbered from 1, matching
        // GetRequirementImageByIndex.
        int requirementCount = 1;
        canOrder = true;

        textName.text = _recipeData.name;
        duration = Singleton<GameDataManager>.Instance.userData.GetAfterSkillRecipeDuration(_recipeData);
        // The seconds become ticks of a DateTime counted from its zero date, so formatting gives a
        // time of day. Example: 3725 seconds shows "01:02:05".
        textDuration.text = new DateTime(TimeSpan.FromSeconds(duration).Ticks).ToString("HH:mm:ss");
        // Green when skills shorten the recipe below its base duration, brown otherwise.
        textDuration.color = duration < _recipeData.duration ? RestaurantConfig.greenColor : RestaurantConfig.brownColor;
        // quantity
        textQuantity.text = "X" + _recipeData.produceAmount.ToString();
        // unlock
        bool unlock = Singleton<GameDataManager>.Instance.userData.listUnlockRecipe.Contains(_recipeData.id);
        //store quantity
        ItemInstanceData storeItemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_recipeData.produceItemId);
        textStockQuantity.text = storeItemInstanceData != null ? storeItemInstanceData.amount.ToString() : "0";
        // Built only on the first call, so a later recipeData assignment keeps the first recipe's
        // sprite and rarity.
        if (_iconBase == null)
        {
            _iconBase = Instantiate(iconBase).GetComponent<IconBase>();
            _iconBase.transform.SetParent(iconBasePlaceHolder);
            // Zeroed after parenting so the icon sits at the placeholder's origin; SetParent alone
            // keeps its world position.
            _iconBase.GetComponent<RectTransform>().localPosition = Vector3.zero;
            _iconBase.sprite = _recipeData.produceItem.spriteIcon;
            _iconBase.SetRarity(_recipeData.produceItem.star);
        }
        //facility require amount
        foreach (var requirement in _recipeData.dictRequirement)
        {
            int itemID = requirement.Key;
            int require = requirement.Value;
            ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemID);
            Image itemImage = requirementContent.Find("Image" + requirementCount + "/ImageIcon").GetComponent<Image>();
            Text textRequireItemAmount = requirementContent.Find("Image" + requirementCount + "/ImageIcon/TextAmount").GetComponent<Text>();

            // add event trigger
            EventTrigger eventTrigger = itemImage.GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = itemImage.gameObject.AddComponent<EventTrigger>();
            }
            // Clearing first keeps repeated UpdateContent calls from stacking handlers; tooltips
            // are registered only for unlocked recipes.
            eventTrigger.triggers.Clear();
            if (unlock)
            {
                ((MainScene)Singleton<PageManager>.Instance.currMainPage).RegistItemDataTooltip(eventTrigger, itemID);
            }

            // 食材存在的情況
            if (itemInstanceData != null)
            {
                itemImage.gameObject.SetActive(true);
                itemImage.sprite = itemInstanceData.item.spriteIcon;
                textRequireItemAmount.text = itemInstanceData.amount + "/" + require;
                // Example: 4 owned against 3 required shows "4/3" in the brown tint.
                if (itemInstanceData.amount >= require)
                {
                    textRequireItemAmount.color = new Color(133f / 255f, 62 / 255f, 24f / 255f);
                }
                else
                {
                    textRequireItemAmount.color = Color.red;
                    // canOrder is reset to true before the loop, so only this recipe's shortages
                    // count. RefreshContent does the same.
                    canOrder = false;
                }
            }
            // 食材不存在的情況
            else
            {
                // With no owned instance, the icon comes from the item definition and the count
                // reads zero, so an ingredient that isn't held always blocks ordering.
                itemImage.sprite = Singleton<GameDataManager>.Instance.GetItemDataById(itemID).spriteIcon;
                textRequireItemAmount.text = "0/" + require;
                textRequireItemAmount.color = Color.red;
                canOrder = false;
            }

            requirementCount++;
        }

        // disable image
        for (; requirementCount != 7; requirementCount++)
        {
            Image itemImage = requirementContent.Find("Image" + requirementCount + "/ImageIcon").GetComponent<Image>();
            itemImage.gameObject.SetActive(false);
        }

        // unlock or not
        if (unlock)
        {
            lockContent.gameObject.SetActive(false);
        }
        else
        {
            lockContent.gameObject.SetActive(true);
            // Shows the recipe's unlockLv in the lock overlay's label.
            textUnlockLv.text = _recipeData.unlockLv + "級後解鎖";
        }
    }

    /// <summary>
    /// A lighter pass for user-data changes; it leaves the name, duration, icon, tooltips, lock
    /// state and hidden slots as UpdateContent set them.
    /// </summary>
    void RefreshContent()
    {
        // update quantity
        ItemInstanceData storeItemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_recipeData.produceItemId);
        textStockQuantity.text = storeItemInstanceData != null ? storeItemInstanceData.amount.ToString() : "0";
        //facility require amount
        int requirementCount = 1;
        // Reset before the loop so the result reflects only the current stock.
        canOrder = true;
        foreach (var requirement in _recipeData.dictRequirement)
        {
            int itemID = requirement.Key;
            int require = requirement.Value;
            ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemID);
            // Uses the same 1-based slot numbering as UpdateContent, through the index helpers.
            Image itemImage = GetRequirementImageByIndex(requirementCount);
            Text textRequireItemAmount = GetRequirementTextByIndex(requirementCount);
            // 食材存在的情況
            if (itemInstanceData != null)
            {
                itemImage.gameObject.SetActive(true);
                itemImage.sprite = itemInstanceData.item.spriteIcon;
                textRequireItemAmount.text = itemInstanceData.amount + "/" + require;
                if (itemInstanceData.amount >= require)
                {
                    textRequireItemAmount.color = new Color(133f / 255f, 62 / 255f, 24f / 255f);
                }
                else
                {
                    textRequireItemAmount.color = Color.red;
                    canOrder = false;
                }
            }
            // 食材不存在的情況
            else
            {
                itemImage.sprite = Singleton<GameDataManager>.Instance.GetItemDataById(itemID).spriteIcon;
                textRequireItemAmount.text = "0/" + require;
                textRequireItemAmount.color = Color.red;
                canOrder = false;
            }

            requirementCount++;
        }
    }

    public void OnButtonClick()
    {
        // With no callback assigned, the click does nothing.
        if (callback != null)
        {
            callback(_recipeData, this);
        }
    }

    public Image GetRequirementImageByIndex(int index)
    {
        // The index is 1-based; index 1 finds "Image1/ImageIcon".
        return requirementContent.Find("Image" + index.ToString() + "/ImageIcon").GetComponent<Image>();
    }
    public Text GetRequirementTextByIndex(int index)
    {
        return requirementContent.Find("Image" + index.ToString() + "/ImageIcon/TextAmount").GetComponent<Text>();
    }
}
