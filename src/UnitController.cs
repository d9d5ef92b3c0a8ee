/*
 * Spawns and tracks the moving units of the restaurant map: customers, staff, one NPC mission
 * unit, one random staff and supplier units. While the map is not in edit mode, Update spawns one
 * unit after each random 0.5 to 2.5 second wait, preferring the NPC mission unit, then the random
 * staff, then a customer, and only customers when visiting. Once a second it spawns at most one
 * supplier unit for a finished production. Waiting customers are served in arrival order by the
 * first free staff, one per frame, and supplier units stand in a queue whose slots follow their
 * list order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitController : MonoBehaviour
{
    /// <summary>
    /// At most one NPC mission unit exists; null means none, and RemoveNpc puts it back to null so
    /// another can spawn.
    /// </summary>
    private NPCMissionUnit npcUnit = null;

    /// <summary>
    /// At most one random staff exists at a time, with the same null rule as npcUnit.
    /// </summary>
    private RandomStaff randomStaff = null;

    private List<Customer> listCustomer = new List<Customer>();

    private List<Staff> listStaff = new List<Staff>();

    /// <summary>
    /// First in, first served: Update only looks at the head each frame, and WaitForServe keeps
    /// duplicates out.
    /// </summary>
    private List<Customer> listWaitForServe = new List<Customer>();

    /// <summary>
    /// A unit's position in this list is its queue slot passed to WalkToWait.
    /// </summary>
    private List<SupplierUnit> listSupplierUnit = new List<SupplierUnit>();

    private MapController mapController;

    private int _maxCustomer = 0;

    /// <summary>
    /// Limits RealCoin customers to one until ClearAllUnit or the genRealCoin setter clears it.
    /// </summary>
    private bool _genRealCoin = false;

    /// <summary>
    /// customerTimer is the current random wait; deltaTime adds up unscaled time, so spawning goes
    /// on while Time.timeScale is 0.
    /// </summary>
    private float customerTimer;
    private float deltaTime = 0;

    private float supplierTimer;

    /// <summary>
    /// Customers left before a Coin or Exp customer; starts at 8 or 9, because the integer
    /// Random.Range excludes its maximum, and is later reset to 3 to 7.
    /// </summary>
    private int counter = 0;

    private int emojiCount = 0;

    /// <summary>
    /// No more than two emojis may be active at once; see CanDoEmoji.
    /// </summary>
    private int maxEmojiCount = 2;

    public int maxCustomer { get { return _maxCustomer; } set { _maxCustomer = value; } }

    public bool genRealCoin
    {
        set { _genRealCoin = value; }
    }

    void Awake()
    {
        mapController = GetComponent<MapController>();

        // Removed in OnDestroy, so the static event keeps no reference to a destroyed controller.
        SimpleBroadcastEvent.eventOnSupplierInstanceUpdate += OnSupplierInstanceUpdated;
    }

    // Use this for initialization
    void Start()
    {
        customerTimer = UnityEngine.Random.Range(0.5f, 2.5f);
        counter = UnityEngine.Random.Range(8, 10);
    }

    // Update is called once per frame
    void Update()
    {
        // In edit mode nothing spawns, NPC mission time is not checked and no customer is served.
        if (mapController.isEditMode)
        {
            return;
        }
        // On the spawning frame the counter is reset without adding that frame's time, and a new
        // random wait is drawn.
        if (deltaTime >= customerTimer) {
            deltaTime = 0;
            customerTimer = UnityEngine.Random.Range(0.5f, 2.5f);

            if (!mapController.isVisitScene)
            {
                if (Singleton<GameDataManager>.Instance.userData != null)
                {
                    // Spawn priority: the NPC mission unit when the user data allows one, then the
                    // random staff once server time reaches genStaffTime, otherwise a customer.
                    if (npcUnit == null && Singleton<GameDataManager>.Instance.userData.CanGenNpcMission())
                    {
                        CreateNPCUnit();
                    }
                    else if (randomStaff == null && Singleton<GameDataManager>.Instance.serverTime >= Singleton<GameDataManager>.Instance.userData.genStaffTime )
                    {
                        CreateRandomStaff();
                    }
                    else
                    {
                        CreateCustomer();
                    }
                }
            }
            else
            {
                CreateCustomer();
            }
        }
        else
        {
            deltaTime += Time.unscaledDeltaTime;
        }

        if (!mapController.isVisitScene)
        {            
            if (supplierTimer >= 1.0f)
            {
                supplierTimer = 0;

                bool isCreated = false;

                // Scans every production of every supplier instance; the inner break and the
                // isCreated check leave both loops after the first spawn, so each one-second check
                // adds at most one unit.
                foreach (SupplierInstanceData supplierInstance in Singleton<GameDataManager>.Instance.userData.listSupplierInstance)
                {
                    foreach (ProductionData productionData in supplierInstance.dictProductionData.Values)
                    {
                        if (Singleton<GameDataManager>.Instance.serverTime >= productionData.finishTime)
                        {
                            // A finished production that already has a unit is matched by
                            // reference and skipped.
                            SupplierUnit result = listSupplierUnit.Find(s => s.productionData == productionData);
                            if (result == null)
                            {
                                CreateSupplierUnit(productionData);
                                isCreated = true;
                                break;
                            }
                        }
                    }

                    if (isCreated)
                    {
                        break;
                    }
                }
            }
            else
            {
                supplierTimer += Time.unscaledDeltaTime;
                }

            }

            // The NPC unit is told to leave once server time reaches its mission's end; isLeaving
            // keeps the call from repeating on later frames.
            if (npcUnit != null && !npcUnit.isLeaving && Singleton<GameDataManager>.Instance.serverTime >= Singleton<GameDataManager>.Instance.userData.npcMissionData.endAt)
        {
            npcUnit.Leave(false);
        }

        // A customer with no free staff stays at the head and is tried again next frame.
        if (listWaitForServe.Count > 0)
        {
            CheckFreeStaff(listWaitForServe[0]);
        }
        

    }


    void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnSupplierInstanceUpdate -= OnSupplierInstanceUpdated;
    }

    #region Create Objects
    public void CreateStaff(int x, int y, DecorationDirection dir, Node startWalkNode, StaffInstanceData staffInstance)
    {
        string addr = "Unit";
        // Every unit is built from the same "Unit" asset and parented under the scene transform;
        // the added component decides its role.
        GameObject unitObject = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName(addr) as GameObject);
        unitObject.transform.parent = mapController.sceneTransform;

        Staff staff = unitObject.AddComponent<Staff>();

        staff.Init(x, y, dir, startWalkNode, this, staffInstance);
        listStaff.Add(staff);
    }

    private void CreateCustomer()
    {

        string addr = "Unit";
        GameObject unitObject = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName(addr) as GameObject);
        unitObject.transform.parent = mapController.sceneTransform;

        Customer customer = unitObject.AddComponent<Customer>();


        // An NPC look is drawn for every customer, whether or not a chair is free.
        NPCData customerNpcData = Singleton<GameDataManager>.Instance.RandomCustomerNpcData();
        if (mapController.GetAvaiableChair() != null)
        {
            CustomerType cType = CustomerType.Normal;
            // Visiting always gives Normal customers; the counter only changes on the Coin/Exp
            // path, not on the visit or RealCoin paths.
            if (mapController.isVisitScene)
            {

            }
            else if (Singleton<GameDataManager>.Instance.serverTime >= Singleton<GameDataManager>.Instance.userData.genRealCoinTime && !_genRealCoin)
            {
                cType = CustomerType.RealCoin;
                _genRealCoin = true;
            }
            else if (counter <= 0)
            {
                // rt is 1 to 9: an even value gives Coin and an odd one Exp, so rt 4 gives Coin
                // and rt 7 gives Exp.
                int rt = UnityEngine.Random.Range(1, 10);

                if (rt % 2 != 1)
                {
                    cType = CustomerType.Coin;
                }
                else
                {
                    cType = CustomerType.Exp;
                }

                counter = UnityEngine.Random.Range(3, 8);
            }
            else
            {
                counter--;
            }

            // Customers start at x -1, five rows past maxY, and head for the chair and door node
            // the map controller provides.
            customer.Init(-1, mapController.maxY + 5, customerNpcData.headId, customerNpcData.clothId, this, mapController.GetAvaiableChair(), mapController.GetDoorNode(), cType);
            listCustomer.Add(customer);
        }
        else
        {
            // With no free chair the customer still spawns and is tracked, as type NoTable.
            customer.Init(-1, mapController.maxY + 5, customerNpcData.headId, customerNpcData.clothId, this, mapController.GetAvaiableChair(), mapController.GetDoorNode(), CustomerType.NoTable);
            listCustomer.Add(customer);

        }



    }

    public void WaitForServe(Customer customer)
    {
        if (!listWaitForServe.Contains(customer))
        {
            listWaitForServe.Add(customer);
        }
    }

    private void CheckFreeStaff(Customer waitForServeCustomer)
    {

        // The first free staff in list order takes the customer; the customer is removed from the
        // queue only once a staff member has accepted it.
        Staff staff = listStaff.Find(delegate (Staff s) {
            return s.isFree;
        });

        if (staff != null)
        {
            staff.ServeCustomer(waitForServeCustomer);
            staff.NextMove();
            if (listWaitForServe.Contains(waitForServeCustomer))
            {
                listWaitForServe.Remove(waitForServeCustomer);

            }

        }
    }

    public void StaffHasServed(Customer customer)
    {
        customer.NextMove();
    }

    private void CreateNPCUnit()
    {
        if (npcUnit == null)
        {
            string addr = "Unit";
            GameObject unitObject = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName(addr) as GameObject);
            unitObject.transform.parent = mapController.sceneTransform;

            npcUnit = unitObject.AddComponent<NPCMissionUnit>();


            npcUnit.Init(-1, mapController.maxY + 5, 17, 17, this, mapController.GetDoorNode(), Singleton<GameDataManager>.Instance.userData.npcMissionData);
        }
    }

    private void CreateRandomStaff()
    {
        if (randomStaff == null)
        {
            // When no staff data matches genStaffId nothing spawns, and the Update condition stays
            // true, so the lookup runs again on the next spawn tick.
            StaffData sData = Singleton<GameDataManager>.Instance.GetStaffDataById(Singleton<GameDataManager>.Instance.userData.genStaffId);

            if (sData != null)
            {
                string addr = "Unit";
                GameObject unitObject = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName(addr) as GameObject);
                unitObject.transform.parent = mapController.sceneTransform;

                randomStaff = unitObject.AddComponent<RandomStaff>();

                randomStaff.Init(-1, mapController.maxY + 5, sData, this, mapController.GetDoorNode());
            }
        }
    }

    public void CreateSupplierUnit(ProductionData productionData)
    {
        NPCData supplierNpcData = Singleton<GameDataManager>.Instance.GetSupplierNpcData(productionData.supplierIndex);
        string addr = "Unit";
        GameObject unitObject = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName(addr) as GameObject);
        unitObject.transform.parent = mapController.sceneTransform;

        SupplierUnit supplierUnit = unitObject.AddComponent<SupplierUnit>();
        // The new unit is last in the list, so its wait slot is Count - 1.
        supplierUnit.Init(24, -1, supplierNpcData.headId, supplierNpcData.clothId, this, productionData);
        listSupplierUnit.Add(supplierUnit);
        supplierUnit.WalkToWait(listSupplierUnit.IndexOf(supplierUnit));
    }

    public void CreateTutorialSupplierUnit(ProductionData productionData)
    {
        NPCData supplierNpcData = Singleton<GameDataManager>.Instance.GetSupplierNpcData(productionData.supplierIndex);
        string addr = "Unit";
        GameObject unitObject = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName(addr) as GameObject);
        unitObject.transform.parent = mapController.sceneTransform;

        SupplierUnit supplierUnit = unitObject.AddComponent<SupplierUnit>();
        // A tutorial supplier unit is handed to TutorialManager and never enters listSupplierUnit,
        // so it takes no queue slot and ClearAllUnit does not destroy it.
        supplierUnit.Init(1, -1, supplierNpcData.headId, supplierNpcData.clothId, this, productionData);

        Singleton<TutorialManager>.Instance.SetTutorialSupplierUnit(supplierUnit);
    }
    #endregion


    #region Remove Objects and Update

    /// <summary>
    /// Destroys every tracked unit, empties all lists and clears the RealCoin flag, so a new
    /// RealCoin customer may spawn afterwards.
    /// </summary>
    public void ClearAllUnit()
    {
        foreach (Customer c in listCustomer)
        {
            Destroy(c.gameObject);
        }
        listCustomer.Clear();
        listWaitForServe.Clear();

        foreach (Staff s in listStaff)
        {
            Destroy(s.gameObject);
        }
        listStaff.Clear();

        foreach (SupplierUnit su in listSupplierUnit)
        {
            Destroy(su.gameObject);
        }

        listSupplierUnit.Clear();

        RemoveNpc();
        RemoveRandomStaff();

        _genRealCoin = false;
    }

    public void RemoveCustomer(Customer customer)
    {
        if (listCustomer.Contains(customer))
        {
            listCustomer.Remove(customer);
        }

        // The customer object is destroyed even when it is not in listCustomer.
        Destroy(customer.gameObject);
    }

    public void RemoveNpc()
    {
        if (npcUnit != null)
        {
            Destroy(npcUnit.gameObject);
            npcUnit = null;
        }
    }

    public void RemoveRandomStaff()
    {
        if (randomStaff != null)
        {
            Destroy(randomStaff.gameObject);
            randomStaff = null;
        }
    }

    public void NpcLeave(bool isComplete)
    {
        if (npcUnit != null)
        {
            npcUnit.Leave(isComplete);
        }
    }

    public void RandomStaffResponse(bool isHire)
    {
        randomStaff.ResponseAction(isHire);
    }

    /// <summary>
    /// Only drops the unit from the queue and does not destroy it; the rest move up, so removing
    /// slot 0 of three sends the others to slots 0 and 1.
    /// </summary>
    public void RemoveSupplierUnit(SupplierUnit supplierUnit)
    {
        listSupplierUnit.Remove(supplierUnit);

        foreach (SupplierUnit su in listSupplierUnit)
        {
            su.WalkToWait(listSupplierUnit.IndexOf(su));
        }
        
    }

    public void UpdateStaffInstance()
    {
        if (listStaff.Count > 0)
        {
            foreach (Staff staff in listStaff) {
                staff.UpdateStaffInstance();
            }
        }
    }

    /// <summary>
    /// Finds the first unit whose supplierIndex and productionIndex pair no longer appears in the
    /// user's production data, then makes it leave and frees its queue slot; one unit at most per
    /// event.
    /// </summary>
    public void OnSupplierInstanceUpdated()
    {
        SupplierUnit unit = null;
        foreach (SupplierUnit su in listSupplierUnit)
        {
            bool isFind = false;
            foreach (var instance in Singleton<GameDataManager>.Instance.userData.listSupplierInstance) {
                foreach (var data in instance.dictProductionData.Values) {
                    if (data.supplierIndex == su.productionData.supplierIndex && data.productionIndex == su.productionData.productionIndex) {
                        isFind = true;
                    }
                }
            }

            if (!isFind)
            {
                unit = su;
                break;
            }
        }

        if (unit != null)
        {
            unit.Leave();
            RemoveSupplierUnit(unit);
        }
    }

    /// <summary>
    /// True while fewer than maxEmojiCount emojis are active and the map is not a visit; AddEmoji
    /// and EndEmoji move the count up and down.
    /// </summary>
    public bool CanDoEmoji()
    {
        return emojiCount < maxEmojiCount && !mapController.isVisitScene;
    }

    public void AddEmoji()
    {
        emojiCount++;
    }

    public void EndEmoji()
    {
        emojiCount--;
    }
    #endregion
}
