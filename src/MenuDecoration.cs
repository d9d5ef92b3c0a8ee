/*
 * Wall decoration, movable but not storable, that opens the book page when clicked outside edit
 * mode, through MainScene normally or through FriendMainScene during a visit.
 */
using UnityEngine;
using IsoTools;
using SolneNo.UI_Page;

public class MenuDecoration : WallDecoration
{
    private MainScene mainScene;
	private FriendMainScene friendScene;

	protected override void Awake()
    {
        base.Awake();

        instanceId = -5;

        // Only the scene matching isVisitScene is looked up and the other field stays null;
        // OnClick branches on the same flag. This relies on mapController being set in base.Awake.
        if (!mapController.isVisitScene)
        {
            mainScene = GameObject.FindObjectOfType<MainScene>();
        }
        else
        {
            friendScene = FindObjectOfType<FriendMainScene>();
        }
    }

    public void Init(int _x = 0, int _y = 0, WallDecorationDirection _dir = WallDecorationDirection.Left)
    {
        base.Init(_x, _y, _dir);
		movable = true;
		storable = false;
	}

    public override void OnClick()
    {
        base.OnClick();

        if(!mapController.isEditMode)
        {
            if(!mapController.isVisitScene)
            {
                mainScene.OpenPage(PageManager.pageResourcesPath + "BookPage", PageTransitionAniType.PlayTogether);
            }
            else
            {
                friendScene.OpenPage(PageManager.pageResourcesPath + "BookPage", PageTransitionAniType.PlayTogether);
            }
        }
    }
}
