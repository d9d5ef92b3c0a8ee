/*
 * A supplier character that carries one production batch, waits on the map and is clicked to
 * collect the batch into the fridge. Init spawns a collect item showing the production. WalkToWait
 * moves the unit left tile by tile, and NextMove steps a status enum so the Wait step switches to
 * the idle animation. OnClick checks fridge room, notifies the server, updates the local supplier
 * data and animates the item to the fridge bar. Leave then walks the unit off to the right, and
 * the unit destroys itself at the final status.
 */
using System;
using System.Linq;
using UnityEngine;
using Dorretra.Network;
using System.Collections.Generic;
using SolneNo.UI_Page;
using SolneNo.Audio;
using SolneNo.Localization;
using IsoTools.Physics;

public class SupplierUnit : Unit
{
    /// <summary>
    /// Batch this unit delivers; its supplierIndex and productionIndex identify it in the collect
    /// request and in local supplier data.
    /// </summary>
    private ProductionData _productionData;

    private SupplierUnitStatus currentStatus;

    public ProductionData productionData
    {
        get
        {
            return _productionData;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController, ProductionData _productionData)
    {
        Init(_x, _y, _headId, _bodyId, _unitController);

        // The collider is sized 1x1x2.5 at offset (1,1,1), the same as the drop collider on Staff.
        IsoBoxCollider boxColliders = gameObject.AddComponent<IsoBoxCollider>();
        boxColliders.size = new Vector3(1, 1, 2.5f);
        boxColliders.offset = new Vector3(1, 1, 1f);

        // The collect item is created at once under the UI container and kept first among its
        // siblings, so later siblings draw over it. It sits 65 units above the unit's iso object.
        this.collectItem = Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();
        this.collectItem.transform.SetParent(mapController.mainScene.collectItemContainer, false);
        this.collectItem.UpdateContent(_productionData);
        this.collectItem.parentTransform = mainIsoObj.transform;  
        this.collectItem.blockRaycast = false;
        this.collectItem.transform.SetAsFirstSibling();
        this.collectItem.deltaPosition = new Vector3(0f, 65f, 0f);
        mapController.mainScene.SetCollectItemPosition(Camera.main);

        this._productionData = _productionData;

        // Status starts at Idle; WalkToWait and Leave set it directly rather than through
        // NextMove.
        currentStatus = SupplierUnitStatus.Idle;
    }

    public void WalkToWait(int targetX)
    {
        currentStatus = SupplierUnitStatus.WalkToWait;

        // The walk coroutine is stopped by its string name before pathArray is replaced, because
        // both walk methods start it by that name.
        StopCoroutine("FollowPathWalk");
        aStatus = AnimationStatus.Walk;
        needChangeAnimation = true;

        List<Waypoint> waypointList = new List<Waypoint>();
        // Waypoints run from the current x down to targetX + 1 on the same row, one per tile,
        // facing LeftBottom; x 10 with targetX 7 gives 10, 9, 8. If x is already at or left of
        // targetX, the path is empty.
        for(int i = mainObjPosX; i > targetX; i--)
        {
            waypointList.Add(new Waypoint(new Vector3(i, mainObjPosY), DecorationDirection.LeftBottom));
        }
        pathArray = waypointList.ToArray();
        pathIndex = 0;

        StartCoroutine("FollowPathWalk");
    }

    public void Leave()
    {
        // The collect item is destroyed and cleared first, so it does not stay behind when the
        // unit walks off.
        if(collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }

        currentStatus = SupplierUnitStatus.Leave;

        StopCoroutine("FollowPathWalk");
        aStatus = AnimationStatus.Walk;
        needChangeAnimation = true;

        List<Waypoint> waypointList = new List<Waypoint>();
        // Walks right along the same row up to x 24 inclusive, facing RightTop; from x 20 that is
        // 20 through 24, five waypoints.
        for (int i = mainObjPosX; i <= 24; i++)
        {
            waypointList.Add(new Waypoint(new Vector3(i, mainObjPosY), DecorationDirection.RightTop));
        }
        pathArray = waypointList.ToArray();
        pathIndex = 0;

        StartCoroutine("FollowPathWalk");
    }

    public override void NextMove()
    {
        base.NextMove();
        // Advances to the next SupplierUnitStatus value, and only Wait does any work here. At the
        // last value, the unit destroys its own GameObject.
        if(currentStatus != Enum.GetValues(typeof(SupplierUnitStatus)).Cast<SupplierUnitStatus>().Last())
        {
            currentStatus = (SupplierUnitStatus)(currentStatus + 1);
            switch (currentStatus)
            {
                case SupplierUnitStatus.Wait:
                    aStatus = AnimationStatus.Idle;
                    needChangeAnimation = true;

                    break;
                default:
                    break;
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void OnClick()
    {
        // Clicks are ignored in edit mode.
        if(mapController.isEditMode == false)
        {
            // The fridge total is read once, before any change, and used for both the room check
            // and the start of the bar animation.
            int currentCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge);

            // Tutorial supplier sub-step 8 collects with no room check or server request. It
            // clears the local production data of supplier index 2 and finishes the supplier
            // tutorial step.
            if (Singleton<TutorialManager>.Instance.IsTutorial() 
                 && Singleton<TutorialManager>.Instance.tutorialStep == (int)TutorialManager.TutorialStep.Supplier
                 && Singleton<TutorialManager>.Instance.CurrentStep() == 8)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                Singleton<TutorialManager>.Instance.needBlockInput = false;
                mapController.mainScene.PlayCollectItemAnimation(collectItem, mapController.mainScene.csFridge.rectTransform.position + new Vector3(120f, 0f, 0f), 100, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
                mapController.mainScene.PlayBarSlideAnimation(GetType().ToString(), currentCount, currentCount + collectItem.productionData.amount, Singleton<GameDataManager>.Instance.userData.fridgeInfo.size);

                Leave();
                unitController.RemoveSupplierUnit(this);
                SupplierInstanceData supplierInstanceData = Singleton<GameDataManager>.Instance.userData.GetSupplierInstanceDataByIndex(2);
                supplierInstanceData.dictProductionData.Clear();

                Singleton<TutorialManager>.Instance.FinishTutorialStep((int)TutorialManager.TutorialStep.Supplier);
            }
            else
            {
                // The room check counts the whole batch: 45 stored plus a batch of 6 exceeds a
                // size of 50 and opens the full-fridge popup instead.
                if (currentCount + collectItem.productionData.amount <= Singleton<GameDataManager>.Instance.userData.fridgeInfo.size)
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("supplier_index", _productionData.supplierIndex.ToString());
                    param.Add("production_index", _productionData.productionIndex.ToString());
                    Singleton<RestaurantRequest>.Instance.CallAPI("https://game-server.example/api/supplier/collect", param, mapController.mainScene, false, showSoonOverLay: false);

                    // supplierIndex is 1-based while listSupplierInstance is 0-based, hence the
                    // -1; supplier 1 maps to element 0.
                    Singleton<GameDataManager>.Instance.userData.listSupplierInstance[_productionData.supplierIndex - 1].CollectProduct(_productionData.productionIndex);

                    mapController.mainScene.PlayCollectItemAnimation(collectItem, mapController.mainScene.csFridge.rectTransform.position + new Vector3(120f, 0f, 0f), 100, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
                    // The bar slides from the pre-collect count by the batch amount; the animation
                    // key is this class's type name rather than a storage name.
                    mapController.mainScene.PlayBarSlideAnimation(GetType().ToString(), currentCount, currentCount + collectItem.productionData.amount, Singleton<GameDataManager>.Instance.userData.fridgeInfo.size);

                    // Leave destroys and nulls collectItem, so the animation calls that use it
                    // must come first. The controller then drops this unit.
                    Leave();
                    unitController.RemoveSupplierUnit(this);
                }
                else
                {
                    // Fridge full: a popup redirects to the fridge page, and the unit stays in
                    // place with its item.
                    PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                    popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
                    popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));                    
                    popup.redirectTextChinese = "前往擴充";
                    popup.redirectTextEnglish = "Increase storage";
                    popup.redirectPage = "fridge";
                    popup.popupResultButton = mapController.mainScene.OnPopupButtonClick;
                }
            } 
        }
    }
}
