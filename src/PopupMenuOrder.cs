/*
 * Lets the player choose how many of one menu item to order, from 1 to 5. The item's icon and an
 * "X" amount label are shown. Setting itemData refreshes the display. The plus and minus buttons
 * change amount, which callers read afterwards.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupMenuOrder : PopupPage {
    public Image imageIcon;
    public Text textAmount;
    private ItemData _itemData;
    /// <summary>
    /// The amount is kept between 1 and 5 by ButtonClick. Changing itemData does not reset it.
    /// </summary>
    public int amount = 1;

    public ItemData itemData {
        get {
            return this._itemData;
        }
        set {
            // A null value is ignored, so UpdateContent is only reached after a real item has been
            // set.
            if (value != null) {
                this._itemData = value;
                this.UpdateContent();
            }
        }
    }
    
    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();
    }

    private void UpdateContent() {
        this.imageIcon.sprite = this._itemData.spriteIcon;
        this.textAmount.text = "X" + this.amount;
    }

    public override void ButtonClick(Button button) {
        base.ButtonClick(button);
        switch (button.name) {
            case "ButtonItemPlus":{
                    this.amount++;
                    // Clamped at 5. Pressing plus at 5 leaves 5, and the label is rewritten
                    // anyway.
                    if (this.amount > 5) {
                        this.amount = 5;
                    }
                    this.textAmount.text = "X" + this.amount;
                    break;
                }
            case "ButtonItemMinus":{
                    this.amount--;
                    if (this.amount < 1) {
                        this.amount = 1;
                    }
                    this.textAmount.text = "X" + this.amount;
                    break;
                }
        }
    }
}
