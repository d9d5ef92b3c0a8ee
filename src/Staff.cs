/*
 * Drives a restaurant staff member through a serve cycle and shows collectable skill drops above
 * them. ServeCustomer only stores the customer. Each NextMove call then steps a status enum
 * forward: walk to the customer's table, play a half-second serve that puts a random recipe icon
 * on the table, then walk back to the tile where the staff was placed. Update runs the serve timer
 * and, while no collect item exists, spawns one for the first skill whose drop time has passed on
 * the server clock. OnClick collects that item with a server request and local updates, and
 * UpdateStaffInstance reloads the record and discards the item so the next drop can appear.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using SolneNo.Audio;
using IsoTools.Physics;

public class Staff : Unit
{
    /// <summary>
    /// Staff record that supplies the id sent on collect and dropItemDic, which maps a skill index
    /// to the server time of its next drop.
    /// </summary>
    private StaffInstanceData staffInstance;
    private StaffStatus currentStatus;
    private Customer servingCustomer;
    /// <summary>
    /// Seconds to wait before Update calls NextMove; -1 means no timed action is pending.
    /// </summary>
    private float actionTime = -1f;
    /// <summary>
    /// Unscaled seconds counted toward actionTime; reset to 0 whenever the timer fires.
    /// </summary>
    private float deltaTime;
    private Node startWalkNode;
    /// <summary>
    /// Facing that Idle restores; Init replaces it with the placement direction.
    /// </summary>
    private DecorationDirection defaultDirection = DecorationDirection.LeftTop;
    /// <summary>
    /// Grid node at the Init position; WalkToCounter walks back here.
    /// </summary>
    private Node counterNode;

    /// <summary>
    /// A staff counts as free only while its status is Idle, not during any walk or serve step.
    /// </summary>
    public bool isFree { get { return currentStatus == StaffStatus.Idle; } }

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

        // The check runs before the time is added, so NextMove fires on the frame after the total
        // reaches actionTime. At 60 fps a 0.5 s delay builds up over about 30 frames and fires on
        // the next one. Unscaled time keeps the delay independent of Time.timeScale.
        if (actionTime != -1f)
        {
            if (deltaTime >= actionTime)
            {
                actionTime = -1f;
                deltaTime = 0f;
                NextMove();
            }
            else
            {
                deltaTime += Time.unscaledDeltaTime;
            }
        }

        // Drops are skipped in visit scenes and while a collect item exists. OnClick only hides
        // the item, so no new drop appears until UpdateStaffInstance destroys and clears it.
        if (staffInstance != null
            && !mapController.isVisitScene
            && collectItem == null
            && staffInstance.dropItemDic.Count > 0)
        {
            foreach (KeyValuePair<int, int> keyValue in staffInstance.dropItemDic)
            {
                // The key indexes staff.skillDic to find the skill's data; the value is the server
                // time when that drop is ready.
                int skillIndex = keyValue.Key;
                int nextDropTime = keyValue.Value;

                // Ready once the server clock reaches the stored time; for example, with
                // serverTime 1000, a value of 990 or 1000 spawns and 1001 waits.
                if (Singleton<GameDataManager>.Instance.serverTime >= nextDropTime)
                {
                    StaffSkillData skillData = Singleton<GameDataManager>.Instance.GetStaffSkillDataById(staffInstance.staff.skillDic[skillIndex]);

                    // Adds a 1x1x2.5 collider for as long as the drop is shown; OnClick destroys
                    // it after collection.
                    IsoBoxCollider boxColliders = gameObject.AddComponent<IsoBoxCollider>();
                    boxColliders.size = new Vector3(1, 1, 2.5f);
                    boxColliders.offset = new Vector3(1, 1, 1f);

                    this.collectItem
                        = Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();
                    this.collectItem.UpdateContent(skillData);
                    this.collectItem.amount = 1;
                    this.collectItem.skillIndex = skillIndex;
                    this.collectItem.transform.SetParent(mapController.mainScene.collectItemContainer, false);
                    // The item is positioned 65 units above the staff's iso object, and
                    // SetCollectItemPosition places it for the main camera at once.
                    this.collectItem.parentTransform = mainIsoObj.transform;
                    this.collectItem.deltaPosition = new Vector3(0f, 65f, 0f);
                    this.collectItem.blockRaycast = false;
                    mapController.mainScene.SetCollectItemPosition(Camera.main);

                    // Only one drop spawns per frame; the now non-null collectItem then blocks
                    // further spawns on later frames.
                    break;
                }
            }
        }
    }

    public void Init(int _x, int _y, DecorationDirection _dir, Node _startWalkNode, UnitController _unitController, StaffInstanceData _staffInstance)
    {
        Init(_x, _y, _staffInstance.staffId, _staffInstance.equippedClothId, _unitController);
        staffInstance = _staffInstance;
        // The counter node is the spawn tile, so the Init position must be the staff's home spot.
        counterNode = mapController.gridMap[_x, _y];
        ChangeDirection(_dir);
        defaultDirection = _dir;
    }

    public override void NextMove()
    {
        base.NextMove();
        // Status advances one step in StaffStatus value order, and the +1 cast assumes contiguous
        // values. Once the last value is reached, the next call falls back to Idle instead.
        if (currentStatus != Enum.GetValues(typeof(StaffStatus)).Cast<StaffStatus>().Last())
        {
            currentStatus = (StaffStatus)(currentStatus + 1);
            switch (currentStatus)
            {
                case StaffStatus.WalkToCustomer:
                    // Without a stored customer, the cycle ends here in Idle.
                    if (servingCustomer != null)
                    {
                        // Prefers a walkable tile beside any of the customer's tables that a
                        // supplier staff position can reach. Otherwise the staff walks to the
                        // table next to its own tile, or to the first table.
                        Node customerNode = servingCustomer.targetChair.tac.GetAvailableServeNode();
                        if(customerNode != null)
                        {
                            StartWalk(customerNode);
                        }
                        else
                        {
                            TableAndChairs.Table table = servingCustomer.targetChair.tac.GetTable(posX, posY);
                            StartWalk(new Node(table.mapX, table.mapY));
                        }
                    }
                    else
                    {
                        Idle();
                    }
                    break;
                case StaffStatus.Serve:
                    TableAndChairs.Table target = servingCustomer.targetChair.tac.GetTable(posX, posY);

                    if (servingCustomer != null && target != null)
                    {
                        // Turns from the staff's tile toward the table before the serve animation
                        // starts.
                        DecorationDirection direction = GetDirection(new Vector3(posX, posY), new Vector3(target.mapX, target.mapY));
                        ChangeDirection(direction);
                        aStatus = AnimationStatus.Serve;
                        needChangeAnimation = true;
                        // Update calls NextMove after 0.5 s of unscaled time, which moves the
                        // staff to the next status.
                        actionTime = .5f;

                        // Candidates are recipes unlocked at the user's level whose product is
                        // meat, non-meat or a drink. Integer Random.Range excludes the upper
                        // bound, so 4 recipes give an index from 0 to 3.
                        List<RecipeData> recipeList = Singleton<GameDataManager>.Instance.GetRecipeDataByLevel(Singleton<GameDataManager>.Instance.userData.level).Where(data => data.produceItem.type == ItemData.ItemType.kMeat || data.produceItem.type == ItemData.ItemType.kNonMeat || data.produceItem.type == ItemData.ItemType.kDrink).ToList();
                        int random = UnityEngine.Random.Range(0, recipeList.Count);
                        // The key is the chair's local cell as "x,y", matching recipeDic keys
                        // built from renderer names with "Recipe_" removed; a chair at offset
                        // (1,0) fills the renderer Recipe_1,0.
                        string key = servingCustomer.targetChair.x + "," + servingCustomer.targetChair.y;
                        servingCustomer.targetChair.tac.SetRecipeSprite(key, Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", recipeList[random].produceItem.fileName, typeof(Sprite)) as Sprite);

                        // The customer is reported and then cleared, so a later pass through
                        // WalkToCustomer goes Idle unless ServeCustomer is called again.
                        unitController.StaffHasServed(servingCustomer);
                        servingCustomer = null;
                    }
                    else
                    {
                        Idle();
                    }

                    break;
                case StaffStatus.WalkToCounter:
                    // Returns to the tile captured in Init; the facing is restored only when Idle
                    // runs.
                    StartWalk(counterNode);

                    break;
                default:
                    break;
            }
        }
        else
        {
            Idle();
        }
    }

    /// <summary>
    /// Ends a cycle by restoring the Init facing, the Idle status and the idle animation.
    /// </summary>
    private void Idle()
    {
        ChangeDirection(defaultDirection);
        currentStatus = StaffStatus.Idle;
        aStatus = AnimationStatus.Idle;
        needChangeAnimation = true;
    }

    /// <summary>
    /// Only records the customer; walking begins on a later NextMove call.
    /// </summary>
    public void ServeCustomer(Customer customer)
    {
        servingCustomer = customer;
    }

    public void OnClick()
    {
        if(collectItem != null && collectItem.staffSkillData != null)
        {
            if(collectItem.staffSkillData.type == StaffSkillData.StaffSkillType.kDropItem
                || collectItem.staffSkillData.type == StaffSkillData.StaffSkillType.kDropItemLong)
            {
                // The room check counts the one item about to be added: 29 items with a size of 30
                // pass, while 30 with 30 opens the full-storage popup.
                if (Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + 1 <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size)
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("staff_instance_id", staffInstance.id.ToString());
                    param.Add("index", collectItem.skillIndex.ToString());
                    // The request carries the staff instance id and the skill index, and the local
                    // inventory is updated right after the call.
                    Singleton<RestaurantRequest>.Instance.CallAPI("https://game-server.example/api/staff/collect", param, mapController.mainScene, false, showSoonOverLay: false);

                    // The count is read before AddItemAmount so the bar slides from the old total
                    // to one more.
                    int currentCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);
                    // The skill's value1 is passed as the item to add, one unit at a time.
                    Singleton<GameDataManager>.Instance.userData.AddItemAmount(collectItem.staffSkillData.value1, 1);               

                    RestaurantAudio.Instance.PlayDefualtButtonClickSound();

                    mapController.mainScene.PlayCollectItemAnimation(collectItem, mapController.mainScene.csInventory.rectTransform.position + new Vector3(120f, 0f, 0f), 50, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6"));
                    mapController.mainScene.PlayBarSlideAnimation("Inventory", currentCount, currentCount + 1, Singleton<GameDataManager>.Instance.userData.inventoryInfo.size);

                    // Removes the collider added in Update and hides the item. collectItem stays
                    // set, which stops Update from spawning another drop until UpdateStaffInstance
                    // runs.
                    if (GetComponent<IsoBoxCollider>() != null)
                    {
                        Destroy(GetComponent<IsoBoxCollider>());
                    }
                    collectItem.gameObject.SetActive(false);
                }
                else
                {
                    // Inventory full: a popup offers a redirect to the inventory page, and nothing
                    // is sent or collected.
                    PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
                    popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
                    popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));                    
                    popup.redirectTextChinese = "前往擴充";
                    popup.redirectTextEnglish = "Increase storage";
                    popup.redirectPage = "inventory";
                    popup.popupResultButton = mapController.mainScene.OnPopupButtonClick;
                }
            }
            else if(collectItem.staffSkillData.type == StaffSkillData.StaffSkillType.kRandomCoin
                || collectItem.staffSkillData.type == StaffSkillData.StaffSkillType.kRandomExp)
            {
                // Coin and exp drops skip the storage check and change no local user data here.
                // Only the request and the flying animation run, toward the coin or exp icon with
                // its own clip.
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("staff_instance_id", staffInstance.id.ToString());
                param.Add("index", collectItem.skillIndex.ToString());
                Singleton<RestaurantRequest>.Instance.CallAPI("https://game-server.example/api/staff/collect", param, mapController.mainScene, false, showSoonOverLay: false);

                bool isCoin = collectItem.staffSkillData.type == StaffSkillData.StaffSkillType.kRandomCoin;
                Vector3 position = isCoin ? mapController.mainScene.imageCoin.rectTransform.position : mapController.mainScene.imageExp.rectTransform.position;
                AudioClip clip = isCoin ? Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8") : Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_9");
                RestaurantAudio.Instance.PlayDefualtButtonClickSound();

                mapController.mainScene.PlayCollectItemAnimation(collectItem, position, 50, clip);

                if (GetComponent<IsoBoxCollider>() != null)
                {
                    Destroy(GetComponent<IsoBoxCollider>());
                }                
                collectItem.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateStaffInstance()
    {
        // Reloads the record by id to pick up the current dropItemDic, then destroys the collect
        // item so Update can spawn the next ready drop.
        this.staffInstance = Singleton<GameDataManager>.Instance.userData.GetStaffInstanceById(this.staffInstance.id);

        if(collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }
    }
}
