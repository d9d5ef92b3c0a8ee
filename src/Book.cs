using System.Collections.Generic;
using UnityEngine;
using SolneNo.UI_Page;

/// <summary>
/// Menu book: one icon per dish of the shown restaurant's unlocked recipes (the visited friend's
/// when visiting, else the player's own). A click on a dish is passed to callback.
/// </summary>
public class Book : MonoBehaviour
{
    public System.Action<IconBase> callback;

    private List<IconBase> _listIconBase;

    void Start()
    {
        Setup();
    }

    private void Setup()
    {
        if (_listIconBase != null)
        {
            return;
        }
        _listIconBase = new List<IconBase>();

        UserBaseData userData = Singleton<GameDataManager>.Instance.tempUserData != null ? (UserBaseData)Singleton<GameDataManager>.Instance.tempUserData : Singleton<GameDataManager>.Instance.userData;
        Transform content = transform.Find("Content");
        GameObject iconBaseGO = Singleton<AssetManager>.Instance.GetObjectByName("IconBase") as GameObject;
        foreach (RecipeData recipeData in Singleton<GameDataManager>.Instance.GetUnlockRecipeList(userData.listUnlockRecipe))
        {
            ItemData itemData = recipeData != null ? Singleton<GameDataManager>.Instance.GetItemDataById(recipeData.produceItemId) : null;
            if (itemData == null || _listIconBase.Exists(i => i.iconData.id == itemData.id))
            {
                continue;
            }
            IconBase iconBase = Instantiate(iconBaseGO).GetComponent<IconBase>();
            iconBase.transform.SetParent(content, false);
            iconBase.iconData = itemData;
            iconBase.clickCallback = OnIconClick;
            _listIconBase.Add(iconBase);
        }
    }

    private void OnIconClick(IconBase iconBase)
    {
        if (callback != null)
        {
            callback(iconBase);
        }
    }

    /// <summary>
    /// Marks the dish already ordered from this friend.
    /// </summary>
    public void SetFriendMissionIconBase(int itemId)
    {
        Setup();
        foreach (IconBase iconBase in _listIconBase)
        {
            iconBase.selected = iconBase.iconData.id == itemId;
        }
    }

    /// <summary>
    /// Item tooltips exist only on the player's own main scene.
    /// </summary>
    public void SetupItemsTooltip()
    {
        Setup();
        MainScene mainScene = Singleton<PageManager>.Instance.currMainPage as MainScene;
        if (mainScene == null)
        {
            return;
        }
        foreach (IconBase iconBase in _listIconBase)
        {
            mainScene.RegistItemDataTooltip(iconBase);
        }
    }
}
