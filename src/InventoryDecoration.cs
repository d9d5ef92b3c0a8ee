/*
 * Inventory decoration with a fixed negative instance id, movable but not storable; a click
 * outside the tutorial and edit mode plays soundName when it is non-empty and opens the inventory
 * page preset to the meat tab.
 */
using UnityEngine;
using IsoTools;
using SolneNo.UI_Page;

public class InventoryDecoration : Decoration
{
    private MainScene mainScene;

    protected override void Awake()
    {
        base.Awake();

        instanceId = -3;
        mainScene = GameObject.FindObjectOfType<MainScene>();
    }

	public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftTop)
	{
        Init(_x, _y, _dir, true, true);
		movable = true;
		storable = false;
	}

	public override void OnClick()
	{
        base.OnClick();
		if(Singleton<TutorialManager>.Instance.IsTutorial()) return;
		if (!mainScene.mapController.isEditMode)
        {

            if (soundName.Length > 0)
            {
                RestaurantAudio.Instance.PlaySound(soundName, 1f, false, true, null);
            }

            // The as cast gives null if the loaded page is not an InventoryPage.
            InventoryPage inventoryPage = mainScene.OpenPage(PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether) as InventoryPage;
            inventoryPage.type = InventoryPage.ToggleType.kMeat;
        }
	}
}
