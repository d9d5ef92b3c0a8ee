/*
 * Presents an NPC's request for a number of one item, together with the coin reward and the NPC's
 * character art. UpdateContent compares the player's stock with the requested amount. It records
 * in isRealCoin whether the player falls short. The agree button is forwarded to the listener. The
 * item tooltip is registered on open and hidden on FadeOut, and both use the current main page as
 * a MainScene.
 */
using SolneNo.UI_Page;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PopupNPCMission : PopupPage {
    public IconBase iconBase;
    public Text textReward;
    public Button buttonAgree;
    public UICharacter uiCharacter;
    /// <summary>
    /// True when the player owns fewer of the item than the mission asks for. For example, 1 owned
    /// against 3 requested gives true.
    /// </summary>
    public bool isRealCoin = false;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();
    }

    public void UpdateContent(NPCMissionData _npcMissionData, SkeletonDataAsset _head, SkeletonDataAsset _body) {
        int userAmount = 0;

        ItemInstanceData itemInstanceData = GameDataManager.Instance.userData.GetItemInstanceDataByItemId(_npcMissionData.itemId);
        ItemData itemData;
        // When the player has none of the item, the display data comes from the game's item
        // catalog and the owned count stays 0.
        if (itemInstanceData != null) {
            itemData = itemInstanceData.item;
            userAmount = itemInstanceData.amount;
        }
        else {
            itemData = GameDataManager.Instance.GetItemDataById(_npcMissionData.itemId);
        }

        iconBase.iconData = itemData;
        // The icon is given the owned count and the required count together, for example 0 and 5
        // for an item the player does not have.
        iconBase.SetAmount(userAmount, _npcMissionData.amount);
        iconBase.SetRarity(itemData.star);
        iconBase.needBackground = true;
        ((MainScene)PageManager.Instance.currMainPage).RegistItemDataTooltip(iconBase);

        textReward.text = _npcMissionData.rewardCoin.ToString();

        uiCharacter.UpdateCharacter(_head, _body);

        isRealCoin = _npcMissionData.amount > userAmount;
    }


    public override void ButtonClick(Button button) {
        base.ButtonClick(button);

        if (button.name == "ButtonAgree") {
            if (popupResultButton != null) {
                popupResultButton(this, button);
            }
        }
    }

    /// <summary>
    /// Hides the shared item tooltip before fading, so a tooltip opened from this popup's icon does
    /// not stay on screen after it closes.
    /// </summary>
    public override void FadeOut(float duration)
    {
        ((MainScene)PageManager.Instance.currMainPage).itemDataTooltip.Hide();

        base.FadeOut(duration);
    }
}
