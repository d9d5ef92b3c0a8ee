/*
 * Sets up an item for sale. The left side lists the player's stock in two tabs: fridge items
 * grouped three per row and inventory items one per row. Clicking an entry selects it as
 * _itemInstance. Plus and minus buttons then change the quantity and a price step, and totalPrice
 * turns those into the price shown. Any button press, or scrolling, hides the main scene's item
 * tooltip when that scene is present.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupTransactionSetItem : PopupPage {
    public GameObject fridgeItemGo;
    public GameObject inventoryItemGo;
    public Transform fridgeContent;
    public Transform inventoryContent;
    public Transform fridgeScrollView;
    public Transform inventoryScrollView;
    public Image imageIcon;
    public Text textPrice;
    public Text textAmount;
    public Button buttonSetItem;

    private ItemInstanceData _itemInstance;
    public ItemInstanceData itemInstance
    {
        get
        {
            return _itemInstance;
        }
    }
    /// <summary>
    /// Quantity for sale, kept between 1 and the selected stack's amount by UpdateSelectedContent.
    /// </summary>
    public int amount = 0;
    public int price = 0;
    /// <summary>
    /// Price step, clamped from -5 to 5. Each step moves the unit price by 10%, so the range runs
    /// from 50% to 150% of the base price.
    /// </summary>
    public int delta = 0;
    public int totalPrice
    {
        get
        {
            // The unit price is floored before it is multiplied by the amount. For price 20, delta
            // 2 and amount 3, 20 × 1.2 = 24, then 24 × 3 = 72.
            return Mathf.FloorToInt((float)price * (1.0f + 0.1f * (float)delta)) * amount;
        }
    }

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
        // Builds the stock lists once when the popup starts. Items the player gains later are not
        // added.
        UpdateLeftContent();
    }

    protected override void Update() {
        base.Update();
    }
    
    public override void ButtonClick(Button button) {
        base.ButtonClick(button);

        switch (button.name)
        {
            case "ButtonFridge":
                {
                    fridgeScrollView.gameObject.SetActive(true);
                    inventoryScrollView.gameObject.SetActive(false);
                    break;
                }
            case "ButtonInventory":
                {
                    fridgeScrollView.gameObject.SetActive(false);
                    inventoryScrollView.gameObject.SetActive(true);
                    break;
                }
            case "ButtonItemPlus":
                {
                    UpdateSelectedContent(1, 0);
                    break;
                }
            case "ButtonItemMinus":
                {
                    UpdateSelectedContent(-1, 0);
                    break;
                }
            case "ButtonPricePlus":
                {
                    UpdateSelectedContent(0, 1);
                    break;
                }
            case "ButtonPriceMinus":
                {
                    UpdateSelectedContent(0, -1);
                    break;
                }
        }

        // The market also opens over a friend's restaurant (FriendMainScene), which has no item tooltip.
        MainScene mainScene = PageManager.Instance.currMainPage as MainScene;
        if (mainScene != null)
        {
            mainScene.itemDataTooltip.Hide();
        }
    }

    public void OnScrollRectChanged(Vector2 pos)
    {
        MainScene mainScene = PageManager.Instance.currMainPage as MainScene;
        if(mainScene != null && mainScene.itemDataTooltip.isShown)
        {
            mainScene.itemDataTooltip.Hide();
        }
    }

    /// <summary>
    /// Walks the player's item list in order and skips empty stacks. Fridge items fill one
    /// FridgeItem row across slots 1, 2 and 3 before a new row is created. For example, seven
    /// fridge items make three rows, and the last row holds one item. Every other storage type gets
    /// its own InventoryItem.
    /// </summary>
    private void UpdateLeftContent()
    {
        int fridgeQueueTag = 1;
        FridgeItem currFridgeItem = null;

        foreach (ItemInstanceData itemInstance in GameDataManager.Instance.userData.listItemInstance)
        {
            if(itemInstance.amount <= 0)
            {
                continue;
            }
            if(itemInstance.item.storageType == ItemData.StorageType.kFridge)
            {
                if(fridgeQueueTag == 1)
                {
                    currFridgeItem = Instantiate(fridgeItemGo).GetComponent<FridgeItem>();
                    currFridgeItem.setTooltips = false;
                    currFridgeItem.itemInstance1 = itemInstance;
                    // Without worldPositionStays set to false, the parent's scale is compensated
                    // on the new child. The next line resets it to one.
                    currFridgeItem.transform.SetParent(fridgeContent);
                    currFridgeItem.transform.localScale = Vector3.one;
                    currFridgeItem.callback = OnItemClick;
                    fridgeQueueTag = 2;
                }
                else if (fridgeQueueTag == 2)
                {
                    currFridgeItem.itemInstance2 = itemInstance;
                    fridgeQueueTag = 3;
                }
                else
                {
                    currFridgeItem.itemInstance3 = itemInstance;
                    fridgeQueueTag = 1;
                }
            }
            else
            {
                InventoryItem inventoryItem = Instantiate(inventoryItemGo).GetComponent<InventoryItem>();
                inventoryItem.setTooltips = false;    
                inventoryItem.itemInstance = itemInstance;
                inventoryItem.transform.SetParent(inventoryContent, false);
                inventoryItem.transform.localScale = Vector3.one;
                inventoryItem.callback = OnItemClick;
            }
        }

        // The fridge tab is the one visible at first.
        inventoryScrollView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Has no effect until an item is selected. The amount is checked against the stack size first
    /// and then floored at 1. A stack of 4 with amount 4 plus 1 stays at 4, and amount 1 minus 1
    /// returns to 1. Both labels are rewritten even when nothing changed.
    /// </summary>
    private void UpdateSelectedContent(int amountDelta, int priceDelta)
    {
        if(_itemInstance != null)
        {
            amount += amountDelta;
            if (amount > _itemInstance.amount)
            {
                amount = _itemInstance.amount;
            }
            else if (amount <= 0)
            {
                amount = 1;
            }

            delta += priceDelta;
            if (delta > 5)
            {
                delta = 5;
            }
            else if (delta < -5)
            {
                delta = -5;
            }

            textAmount.text = "X" + amount;
            textPrice.text = totalPrice.ToString();
        }
    }

    public void OnItemClick(ItemInstanceData itemInstnace)
    {
        RestaurantAudio.Instance.PlayDefualtButtonClickSound();
        // Clicking the item already selected keeps its amount and price step. A different item
        // resets them to 1 and 0, takes its base price and enables the set-item button.
        if (_itemInstance != itemInstnace)
        {
            buttonSetItem.interactable = true;
            _itemInstance = itemInstnace;
            price = _itemInstance.item.price;
            delta = 0;
            amount = 1;

            imageIcon.sprite = _itemInstance.item.spriteIcon;
            imageIcon.color = Color.white;
            // A zero change refreshes the amount and price labels for the new selection.
            UpdateSelectedContent(0, 0);
        }        
    }
}
