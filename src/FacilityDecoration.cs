/*
 * Ties a production facility on the map to its FacilityInstanceData. Update compares each
 * production's finish time with server time, creates one collect bubble per finished production
 * and picks the Producing, CollectItems or Waiting animation. Tapping a bubble runs OnCollect. It
 * moves what fits into inventory, may add a bonus drop item, clears the bubbles and reports the
 * collection to the server. During a collection stopCheck pauses Update until the instance data
 * calls OnProductionUpdated, which drops bubbles of vanished productions and resumes checking.
 * Tapping the facility opens its page; tutorial steps can intercept both kinds of tap, and edit
 * mode hides the bubbles.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneNo.UI_Page;
using SolneNo.Localization;
using SolneNo.Audio;

public class FacilityDecoration : Decoration
{
    #region Properties
    private FacilityInstanceData _facilityInstance = null;
    public FacilityInstanceData facilityInstance
    {
        get { return _facilityInstance; }
        set
        {
            // Registers OnProductionUpdated as the data's callback, and OnDestroy removes it
            // again. Assigning null throws, because the id is read at once.
            _facilityInstance = value;
            instanceId = _facilityInstance.id;
            _facilityInstance.productionUpdateCallback = OnProductionUpdated;
        }
    }
    #endregion

    // Collect items
    List<CollectItem> _listCollectItem = new List<CollectItem>();

    protected override void Awake()
    {
        base.Awake();

        // Stays subscribed for the object's lifetime; OnDestroy unsubscribes.
        SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;
    }

    #region Init functions

    public void Init(FacilityInstanceData _facilityInstance)
    {
        Init(
            _facilityInstance.x, 
            _facilityInstance.y, 
            _facilityInstance.direction);

        this.facilityInstance = _facilityInstance;
        _facilityInstance.isInventory = false;
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftTop)
    {
        // The base flags are passed as true and then set to true again, so facilities can be moved
        // and stored.
        Init(_x, _y, _dir, true, true);
        movable = true;
        storable = true;
    }

    #endregion

    // Update is called once per frame
    protected override void Update()
    {
        // Skips all production checks while a collection awaits its data update (stopCheck), in a
        // visit scene, or in edit mode.
        if (this.stopCheck || this.mapController.isVisitScene || mapController.isEditMode) return;

        if (this._facilityInstance != null)
        {
            bool someNotFinished = false;
            bool someFinished = false;

            // Check all production
            foreach (ProductionData productionData in this._facilityInstance.listProductionData)
            {
                if (Singleton<GameDataManager>.Instance.serverTime >= productionData.finishTime)
                {
                    // Finished productions are matched to bubbles by production id, so each one
                    // gets only one bubble however many frames pass.
                    CollectItem _collectItem = _listCollectItem.Find((CollectItem c) => { return c.productionData.id == productionData.id; });
                    if (_collectItem == null)
                    {
                        _collectItem = Instantiate((GameObject)(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
                        _collectItem.transform.SetParent(this.mapController.mainScene.collectItemContainer, false);
                        _collectItem.UpdateContent(productionData, OnCollect);
                        _collectItem.parentTransform = mainIsoObj.transform;
                        _collectItem.transform.SetAsFirstSibling();
                        // The stack index is the number of bubbles already present. Each bubble
                        // sits 50 units up and 5 units further right per index, so the third
                        // bubble (index 2) has an x offset of 10.
                        _collectItem.index = _listCollectItem.Count;
                        _collectItem.deltaPosition = new Vector3(_collectItem.index * 5f, 50f, 0f);
                        _listCollectItem.Add(_collectItem);
                        mapController.mainScene.SetCollectItemPosition(Camera.main);
                        RestaurantAudio.Instance.PlaySound("sound_26");
                    }
                    someFinished = true;
                }

                else
                {
                    someNotFinished = true;
                }
            }

            // A running production takes priority: Producing if any production is unfinished, else
            // CollectItems if any is finished, else Waiting, which covers an empty production
            // list.
            SetAnimatiorState(someNotFinished && !isEditMode ?
                              AnimatorState.Producing :
                              (someFinished && !isEditMode ?
                               AnimatorState.CollectItems :
                               AnimatorState.Waiting));
        }
    }

    void OnDestroy()
    {
        // Remove callback only if instance has any production data callback
        if (_facilityInstance != null && _facilityInstance.productionUpdateCallback != null)
        {
            _facilityInstance.productionUpdateCallback = null;
        }

        SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
	}

    #region Set functions
/// <summary>
/// Declared with new, so this runs only through a FacilityDecoration reference; a call through a
/// Decoration reference reaches only the base method.
/// </summary>
public new void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        // The base call updates any decoration instance data; this then copies position and facing
        // into the facility data.
        base.SetPosition(newX, newY, newDirection);
        if (_facilityInstance != null)
        {
            _facilityInstance.x = newX;
            _facilityInstance.y = newY;
            _facilityInstance.direction = newDirection;
            _facilityInstance.isInventory = false;
        }
    }
    #endregion

    #region OnClick functions
    /// <summary>
    /// Raises the click event.
    /// </summary>
    public override void OnClick()
    {

        base.OnClick();

        // During tutorial step 2, taps on facilities do nothing.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2)
        {
            return;
        }

        if (!mapController.isEditMode)
        {
            if (this._facilityInstance != null)
            {
                // Play SFX
                if (soundName.Length > 0)
                {
                    RestaurantAudio.Instance.PlaySound(soundName);
                }

                // In tutorial step 3, the first tap registers this facility with the tutorial and
                // advances it. At sub-step 5 the page stays closed, so the player has to collect
                // instead.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 3)
                {
                    if (Singleton<TutorialManager>.Instance.CurrentStep() == 1)
                    {
                        Singleton<TutorialManager>.Instance.SetTutorialFacilityDecoration(this);
                        Singleton<TutorialManager>.Instance.TutorialNext();
                    }
                    else if (Singleton<TutorialManager>.Instance.CurrentStep() == 5)
                    {
                        return;
                    }
                }

                FacilityPage facilityPage = (FacilityPage)mapController.mainScene.OpenPage(PageManager.pageResourcesPath + "FacilityPage");
                // Hands this facility's data to the page just opened.
                facilityPage.facilityInstanceData = _facilityInstance;

            }
        }
    }

    public void OnCollect(CollectItem _collectItem)
    {
        if (!mapController.isEditMode)
        {
            // Scripted tutorial collection: the bubble flies to the fridge display and the bar
            // slides from the current total to itself, adding nothing. The local production list
            // is emptied and step 3 ends without a server call.
            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 3 && Singleton<TutorialManager>.Instance.CurrentStep() == 5)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                Singleton<TutorialManager>.Instance.needBlockInput = false;

                int _totalAmount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);

                mapController.mainScene.PlayCollectItemAnimation(_collectItem,
                                                     mapController.mainScene.csFridge.rectTransform.position + new Vector3(120f, 0f, 0f),
                                                     100,
                                                     Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true));

                mapController.mainScene.PlayBarSlideAnimation(GetType().ToString(),
                                                  _totalAmount, //De
                                                  _totalAmount, //To
                                                  Singleton<GameDataManager>.Instance.userData.inventoryInfo.size);

                Destroy(_collectItem.gameObject);
                _facilityInstance.listProductionData.Clear();

                Singleton<TutorialManager>.Instance.FinishTutorialStep(3);
                return;
            }
            
            if (_facilityInstance.listProductionData.Count > 0)
            {
                Vector3 iconPos = Vector3.zero;

                int _totalAmount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);

                // Only the first production's amount is checked against free space. With 18 items
                // in a 20-slot inventory, a first amount of 2 passes (20 ≤ 20); with 3 it fails
                // and the full-inventory popup opens.
                if (_totalAmount + _facilityInstance.listProductionData[0].amount <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size)
                {
                    int _slideFrom = _totalAmount;
                    // Pauses Update so it does not rebuild bubbles for productions the data has
                    // not yet removed; OnProductionUpdated resets it.
                    stopCheck = true;

                    foreach (CollectItem collectItem in _listCollectItem)
                    {
                        // Each bubble flies only while its amount still fits, yet every bubble is
                        // destroyed. With 18 of 20 and bubbles of 1 and 3, the first flies (slide
                        // target 19) and the second is skipped, since 19 + 3 > 20.
                        if (_slideFrom + collectItem.amount <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size)
                        {
                            _slideFrom += collectItem.amount;

                            mapController.mainScene.PlayCollectItemAnimation(collectItem,
                                                     mapController.mainScene.csInventory.rectTransform.position + new Vector3(120f, 0f, 0f),
                                                     100,
                                                     Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true));

                            // Remembers the last flown bubble's icon position, minus its stack
                            // offset, as the start point for a bonus drop.
                            iconPos = new Vector3(
                                collectItem.imageIcon.rectTransform.position.x - (collectItem.index * 5f),
                                collectItem.imageIcon.rectTransform.position.y + (collectItem.index * 5f),
                                collectItem.imageIcon.rectTransform.position.z);
                        }
                        Destroy(collectItem.gameObject);
                    }

                    // Collect product in data, stopCheckState should be got off after production updated.
                    _facilityInstance.CollectProduct();

                    // Clear _listCollectItem to prevent some remain in the list.
                    _listCollectItem.Clear();

                    mapController.mainScene.PlayBarSlideAnimation(GetType().ToString(),
                                                      _totalAmount, //De
                                                      _slideFrom, //To
                                                      Singleton<GameDataManager>.Instance.userData.inventoryInfo.size);

                    // Call API
                    Dictionary<string, string> paramDict = new Dictionary<string, string>();
                    paramDict.Add("facility_instance_id", _facilityInstance.id.ToString());

                    // Gives a bonus drop when the produce count has reached the next threshold and
                    // one slot is still free. The request is then flagged with with_drop_item and
                    // the threshold rises by 100, for example from 300 to 400.
                    if (Singleton<GameDataManager>.Instance.userData.facilityProduceCount >= Singleton<GameDataManager>.Instance.userData.genNextItemNum)
                    {
                        if (Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + 1 <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size)
                        {
                            ItemData nextRedeemItem = Singleton<GameDataManager>.Instance.GetItemDataById(Singleton<GameDataManager>.Instance.userData.genNextItemId);

                            if (nextRedeemItem != null)
                            {
                                paramDict.Add("with_drop_item", "1");

                                mapController.mainScene.PlayCollectItemAnimation(nextRedeemItem.spriteIcon,
                                                     iconPos + new Vector3(0, 5f, 0),
                                                     mapController.mainScene.csInventory.rectTransform.position + new Vector3(120f, 0f, 0f),
                                                     1,
                                                     100,
                                                     Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true));
                                _slideFrom += 1;
                                Singleton<GameDataManager>.Instance.userData.genNextItemNum += 100;
                            }
                        }
                    }

                    // This second slide uses the target raised by the bonus item; with no bonus it
                    // repeats the earlier range.
                    mapController.mainScene.PlayBarSlideAnimation(GetType().ToString(),
                                                      _totalAmount, //De
                                                      _slideFrom, //To
                                                      Singleton<GameDataManager>.Instance.userData.inventoryInfo.size);

                    Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/collect", paramDict, mapController.mainScene, false, true, false);

                }
                else
                {
                    // Show popup for getting not enough space
                    PopupRedirect popupRedirect = (PopupRedirect)PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f);
                    // Title and message put the localized inventory label into localized
                    // templates; the button leads to the inventory page.
                    popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
                    popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
                    popupRedirect.redirectTextChinese = "前往擴充";
                    popupRedirect.redirectTextEnglish = "Increase storage";
                    popupRedirect.redirectPage = "inventory";
                    popupRedirect.popupResultButton = mapController.mainScene.OnPopupButtonClick;
                }
            }
        }
    }

    #endregion

    public void OnProductionUpdated()
    {
        bool isClear = false;
        // Destroys bubbles whose production id no longer appears in the instance data. If any were
        // removed, the whole list is emptied, and Update creates bubbles again for productions
        // that are still finished.
        foreach (CollectItem collectItem in _listCollectItem)
        {
            ProductionData result = _facilityInstance.listProductionData.Find((p) => { return collectItem.productionData.id == p.id; });
            if (result == null)
            {
                Destroy(collectItem.gameObject);
                isClear = true;
            }
        }
        if (isClear)
        {
            _listCollectItem.Clear();
        }

        // Resumes the Update checks that OnCollect paused.
        stopCheck = false;
    }

    void OnSetEditMode(bool edit)
    {
        // Bubbles are hidden rather than destroyed in edit mode and shown again when it ends.
        foreach (CollectItem collectItem in _listCollectItem)
        {
            collectItem.gameObject.SetActive(!edit);
        }

        if (edit)
        {
            // Update does not run in edit mode, so the animation is set to Waiting here.
            SetAnimatiorState(AnimatorState.Waiting);
        }
    }

    public void TutorialCreateCollectItem()
    {
        // Builds a tutorial bubble from the recipe with id 3, using production ids 0. It is not
        // added to _listCollectItem, and a tap on it goes to OnCollect, whose tutorial branch
        // destroys it.
        CollectItem _collectItem = Instantiate((GameObject)(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
        _collectItem.transform.SetParent(this.mapController.mainScene.collectItemContainer, false);
        RecipeData recipeData = Singleton<GameDataManager>.Instance.GetRecipeDataById(3);
        _collectItem.UpdateContent(new ProductionData(recipeData.produceItemId, 0, 0, recipeData.produceAmount), OnCollect);
        _collectItem.parentTransform = mainIsoObj.transform;
        _collectItem.transform.SetAsFirstSibling();
        _collectItem.index = 0;
        _collectItem.deltaPosition = new Vector3(_collectItem.index * 5f, 50f, 0f);
        mapController.mainScene.SetCollectItemPosition(Camera.main);
        RestaurantAudio.Instance.PlaySound("sound_26");
    }
}
