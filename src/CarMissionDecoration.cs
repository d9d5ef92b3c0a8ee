/*
 * Runs the fixed cart decoration for the car mission. Init places it so it can be neither moved
 * nor stored. It then shows the finished-unlock or the locked animation, depending on whether the
 * user data holds car mission data. StartUnlock plays the unlock animation. A click outside edit
 * mode on an unlocked cart plays its sound, opens the car mission page and shows that feature's
 * tutorial.
 */
using UnityEngine;
using SolneNo.UI_Page;

public class CarMissionDecoration : Decoration
{
    MainScene mainScene;
    const string unlockState = "cart_unlock";
    const string unlockedState = "cart_unlockFin";
    const string lockState = "cart_lock";
    string currentAnimatorStateString = string.Empty;

    protected override void Awake()
    {
        base.Awake();

        // Fixed negative id, set after base Awake. This class never assigns a decorationInstance,
        // whose setter would otherwise supply instanceId.
        instanceId = -6;
        mainScene = FindObjectOfType<MainScene>();
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftTop)
    {

        Init(_x, _y, _dir, true, true);
        // Base Init stores the passed flags first, so these assignments override them and keep the
        // cart in place.
        movable = false;
        storable = false;
        SetAnimatiorState(Singleton<GameDataManager>.Instance.userData.carMissionData != null ? unlockedState : lockState);
    }

    public override void OnClick()
    {
        base.OnClick();
        if (!mainScene.mapController.isEditMode && Singleton<GameDataManager>.Instance.userData.carMissionData != null)
        {
            // Play SFX
            if (soundName.Length > 0)
            {
                RestaurantAudio.Instance.PlaySound(soundName);
            }

            mainScene.OpenPage(PageManager.pageResourcesPath + "CarMissionPage");
            Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.CarMission);
        }
    }

    public void SetAnimatiorState(string state)
    {
        // Caching the last applied state skips pushing an unchanged state to every coordinate node
        // again.
        if (currentAnimatorStateString != state)
        {
            currentAnimatorStateString = state;
            foreach (IsoTools.IsoObject obj in isoObjList)
            {
                // Every coordinate node of every iso object gets the state, not only the nodes of
                // the visible direction.
                foreach (CoordinateNode coor in dictCoordinates[obj])
                {
                    coor.SetAnimatiorState(state);
                }
            }
        }
    }

    public void StartUnlock()
    {
        SetAnimatiorState(unlockState);
    }
}
