/*
 * Builds and maintains an isometric room from a UserBaseData record. The room has a square-indexed
 * grid of Nodes that records which instanceId occupies each floor cell, plus two one-dimensional
 * wall maps along the far row and column. Setup spawns floors, walls, saved facilities and
 * decorations, the fixed fridge, inventory, supplier and menu objects, staff, the banner and the
 * carpet, then stamps their footprints into the maps. In edit mode, CheckDecorationPoision
 * highlights a prospective placement. DropIsoGameObject and Store then commit moves into the maps
 * and queue per-object edits, and leaving edit mode uploads those edits plus any tile, wallpaper,
 * banner or carpet changes. Purchases wait in a FIFO queue until UpdateGridMap(BaseData) receives
 * the server data, and CheckCanWalk runs an A* search on a copy of the grid to test reachability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IsoTools.Physics;

public class MapController : MonoBehaviour
{
    /// <summary>
    /// Receives UI toggles (edit button, edit mode) and is passed as the callback target of every
    /// server request sent from here.
    /// </summary>
    public MainScene mainScene;
    /// <summary>
    /// Parent transform for every spawned floor, wall and decoration; Setup looks up the object
    /// named "Map" when none is assigned.
    /// </summary>
    public Transform sceneTransform;
    /// <summary>
    /// Receives staff creation and the running customer capacity; Awake adds one when none is
    /// assigned, so Setup can use it.
    /// </summary>
    public UnitController unitController;

    /// <summary>
    /// Grid width, copied from user data in Setup; every bounds check compares x against maxX - 1.
    /// </summary>
    public int maxX;
    public int maxY;

    /// <summary>
    /// Current mode; SetEditMode returns without doing anything when asked for the mode already in
    /// effect.
    /// </summary>
    public bool isEditMode;
    public bool isVisitScene;

    /// <summary>
    /// Occupancy per floor cell: 0 means empty, any other value is the instanceId of the decoration
    /// stamped there by UpdateGridMap; the nodes' walkable flags feed CheckCanWalk.
    /// </summary>
    public Node[,] gridMap;

    /// <summary>
    /// One Node per cell of the wall lying on row maxY - 1; GetWallMapIndex and SetWallMapIndex
    /// index it by the cell's x.
    /// </summary>
    public Node[] wallLeftMap;
    /// <summary>
    /// One Node per cell of the wall lying on column maxX - 1, indexed by the cell's y.
    /// </summary>
    public Node[] wallRightMap;

    /// <summary>
    /// Write-only: each assignment shows or hides the main scene's end-edit button, so callers
    /// assign the result of CheckAvaiableWalkPosition to it.
    /// </summary>
    public bool canEndEditMode
    {
        set
        {
            mainScene.SetEditModeButtonActive(value);
        }
    }

    /// <summary>
    /// Number of grid cells, used as the heap capacity in CheckCanWalk; for example an 8 by 8 room
    /// gives 64.
    /// </summary>
    public int maxSize
    {
        get
        {
            return maxX * maxY;
        }
    }

    /// <summary>
    /// Each read increments _indexCount and returns the new value, so two reads in a row yield 1
    /// and then 2; it works as a counter, not as the size of decorationList.
    /// </summary>
    public int decorationCount
    {
        get
        {
            _indexCount++;
            return _indexCount;
        }
    }

    /// <summary>
    /// Every placed object that edit mode, collider toggling, seat counting and chair lookup
    /// iterate over; the carpet, the banner and the car mission object are never added to it.
    /// </summary>
    private List<IsoGameObject> decorationList = new List<IsoGameObject>();
    private List<Floor> floorList = new List<Floor>();
    private List<Wall> wallLeftList = new List<Wall>();
    private List<Wall> wallRightList = new List<Wall>();

    /// <summary>
    /// Current carpet; its footprint is tested in every floor-decoration overlap check, so it must
    /// exist before those checks run.
    /// </summary>
    private Decoration carpet;
    public NameDecoration nameDecoration;
    public CarMissionDecoration carMissionDecoration;
    public SupplierDecoration supplierDecoration;

    /// <summary>
    /// Purchased objects waiting for server data; UpdateGridMap(BaseData) dequeues them in order,
    /// so responses must arrive in the same order as the purchases were sent.
    /// </summary>
    private Queue<IsoGameObject> _queneIsoGameObj = new Queue<IsoGameObject>();
    /// <summary>
    /// Pending position, rotation and inventory changes keyed by instanceId plus type string;
    /// EditEndToServer sends them all and then empties the list.
    /// </summary>
    private List<IsoGameObjectTempEdit> _listTempEdit = new List<IsoGameObjectTempEdit>();

    /// <summary>
    /// When not -1, overrides the banner id from user data on the next SpawnNameDecoration;
    /// tempCarpetId does the same for SpawnCarpet.
    /// </summary>
    public int tempBannerId = -1;
    public int tempCarpetId = -1;
    /// <summary>
    /// Set by any floor-tile or wallpaper change; leaving edit mode uploads the full room data once
    /// and clears it.
    /// </summary>
    private bool setRoomData;
    /// <summary>
    /// Set when SpawnNameDecoration replaces an existing banner; the next SetEditMode call sends
    /// the banner id and clears it.
    /// </summary>
    private bool changeNameDeco;
    /// <summary>
    /// Set when SpawnCarpet replaces an existing carpet; the next SetEditMode call sends the carpet
    /// id and clears it.
    /// </summary>
    private bool changeCarpet;

    /// <summary>
    /// Previous tile ids saved by FillAllFloorTiles in floorList order, so entry i restores
    /// floorList[i] in ReturnOldFloorTiles.
    /// </summary>
    private List<int> tempFloorList = new List<int>();
    private List<int> tempWallLeftList = new List<int>();
    private List<int> tempWallRightList = new List<int>();

    private int _indexCount;

    /// <summary>
    /// Compares CoordinateNode values by the comparer's rule in every Intersect call here, so
    /// footprints from different objects can match.
    /// </summary>
    private CoordinateNodeComparer coordNodeComparer = new CoordinateNodeComparer();

    /// <summary>
    /// Creates a UnitController before Setup or SetEditMode need CreateStaff and maxCustomer.
    /// </summary>
    private void Awake()
    {
        if(unitController == null)
        {
            unitController = gameObject.AddComponent<UnitController>() as UnitController;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Logs each floor's position alongside its tile's position, for inspection only.
    /// </summary>
    public void CheckFloor()
    {
        foreach(Floor floor in this.floorList)
        {
            
            Debug.Log("FloorX: " + floor.posX + ", FloorY: " + floor.posY + ", FloorTileX: " + floor.floorTile.posX + ", FloorTileY: " + floor.floorTile.posY);
        }
    }
    /// <summary>
    /// Logs only occupied cells, skipping those with index 0 or -1.
    /// </summary>
    public void CheckGridMap()
    {
        foreach (Node node in this.gridMap)
        {
            if (node.index != 0 && node.index != -1)
            {
                Debug.Log(node.x + " " + node.y + " " + node.index);
            }
        }
    }

    /// <summary>
    /// Logs every left-wall node with its current occupant index.
    /// </summary>
    public void CheckWallLeftMap()
    {
        foreach (Node node in this.wallLeftMap)
        {
            Debug.Log(node.x + " " + node.y + " " + node.index);
        }
    }
    public void CheckWallRightMap()
    {
        foreach (Node node in this.wallRightMap)
        {
            Debug.Log(node.x + " " + node.y + " " + node.index);
        }
    }

    /// <summary>
    /// Order matters: the grid must exist before floors and decorations stamp it, walls must exist
    /// before wall decorations write the wall maps, and the supplier must be spawned before
    /// SpawnStaffs reads its staff positions. Floor spawning reads listFloorData in shell order,
    /// and wall spawning reads one wallpaper id per wall cell.
    /// </summary>
    public void Setup(UserBaseData userData)
    {
        if (sceneTransform == null)
        {
            sceneTransform = GameObject.Find("Map").transform;
        }

        this.maxX = userData.maxX;
        this.maxY = userData.maxY;

        // Allocates the grid at the size given by user data; every Node is created immediately
        // below so no cell stays null.
        this.gridMap = new Node[userData.maxX, userData.maxY];

        for (int x = 0; x < this.maxX; x++)
        {
            for (int y = 0; y < this.maxY; y++)
            {
                gridMap[x, y] = new Node(x, y);
            }
        }

        // 1. Grid setting
        for (int x = 0; x < this.maxX; x++)
        {
            for (int y = 0; y < this.maxY; y++)
            {
                // Marks every cell as empty before any decoration footprint is stamped.
                gridMap[x, y].index = 0;
            }
        }

        //Spawn Floors
        SpawnFloors(userData.listFloorData);
        //Spawn Walls
        SpawnWalls(userData.listLWallData, userData.listRWallData);

        //Spawn Facility
        decorationList.Clear();
        // Facilities kept in inventory are not spawned; each placed one stamps its instanceId over
        // its footprint and joins decorationList.
        foreach (FacilityInstanceData facility in userData.listFacilityInstance)
        {
            if (facility.isInventory == false)
            {
                Decoration decoration = SpawnDecoration(facility);
                UpdateGridMap(decoration, decoration.posX, decoration.posY);
                decorationList.Add(decoration);
            }
        }

        //Spawn Decorations
        foreach (DecorationInstanceData decorationInstance in userData.listDecorationInstance)
        {
            // Instances with no decoration data are logged and skipped instead of aborting the
            // whole load.
            if(decorationInstance.decoration == null)
            {
                Debug.Log("decorationInstance NULL >>>" + decorationInstance.decorationId);
                continue;
            }
            // Wall decorations that are not in inventory go to the wall maps rather than the floor
            // grid.
            if (decorationInstance.decoration.type == DecorationData.DecorationType.kWallDecoration)           // 벽 장식
            {
                if (decorationInstance.isInventory == false && decorationInstance.decoration.type != DecorationData.DecorationType.kWallPaper)
                {
                    WallDecoration decoration = SpawnWallDecoration(decorationInstance);
                    if (decoration != null)
                    {
                        UpdateWallMap(decoration, decoration.posX, decoration.posY);
                        decorationList.Add(decoration);
                    }else
                    {
                        Debug.Log("Decoration NULL :" + decorationInstance.id);
                    }
                }
            }
            else if (decorationInstance.decoration.type != DecorationData.DecorationType.kFloor &&
                decorationInstance.decoration.type != DecorationData.DecorationType.kBanner &&
                decorationInstance.decoration.type != DecorationData.DecorationType.kCarpet &&
                decorationInstance.isInventory == false)                                                                    // 바닥 장식
            {
                // Remaining placed decorations go onto the floor grid; floor tiles, banners and
                // carpets are left out because SpawnFloors, SpawnNameDecoration and SpawnCarpet
                // create those.
                Decoration decoration = SpawnDecoration(decorationInstance);
                if (decoration != null)
                {
                    UpdateGridMap(decoration, decoration.posX, decoration.posY);
                    decorationList.Add(decoration);

                    // Only an exact TableAndChairs adds its chairs to the customer capacity; for
                    // example two tables with four chairs each raise maxCustomer by eight.
                    if (decoration.GetType() == typeof(TableAndChairs))
                    {
                        TableAndChairs tableAndChair = decoration as TableAndChairs;
                        unitController.maxCustomer += tableAndChair.ChairCount();
                    }
                }
                else
                {
                    Debug.Log("Decoration NULL :" + decorationInstance.id);
                }
            }
        }

        //Spawn Fridge
        Decoration fridgeDecoration = SpawnDecoration("Fridge", (int)userData.frigdePos.x, (int)userData.frigdePos.y, userData.fridgeDirection) as FridgeDecoration;
        // The fridge result is used without a null check, so the "Fridge" prefab must carry a
        // FridgeDecoration; the inventory and supplier below follow the same rule.
        UpdateGridMap(fridgeDecoration, fridgeDecoration.posX, fridgeDecoration.posY);
        decorationList.Add(fridgeDecoration);

        //Spawn Inventory
        Decoration inventoryDecoration = SpawnDecoration("Inventory", (int)userData.inventoryPos.x, (int)userData.inventoryPos.y, userData.inventoryDirection) as InventoryDecoration; 
        UpdateGridMap(inventoryDecoration, inventoryDecoration.posX, inventoryDecoration.posY);
        decorationList.Add(inventoryDecoration);

        //Spawn Supplier
        Decoration supplierDecoration = SpawnDecoration("Supplier", (int)userData.supplierPos.x, (int)userData.supplierPos.y, userData.supplierDirection) as SupplierDecoration;
        // Kept in a field so SpawnStaffs and later code can reach the supplier directly, besides
        // its entry in decorationList.
        this.supplierDecoration = supplierDecoration as SupplierDecoration;

        UpdateGridMap(supplierDecoration, supplierDecoration.posX, supplierDecoration.posY);
        decorationList.Add(supplierDecoration);

        SpawnStaffs(this.supplierDecoration , userData);

        //Spawn Menu
        MenuDecoration menuDecoration = SpawnWallDecoration("Menu", (int)userData.menuPos.x, (int)userData.menuPos.y, (WallDecorationDirection)(((int)userData.menuPos.x != (this.maxX - 1))? 1 : 2)) as MenuDecoration;
        // The menu's direction was chosen from its x: a menu not on column maxX - 1 gets direction
        // value 1, one on that column gets 2; with maxX 8, x 7 gives 2 and x 3 gives 1.
        UpdateWallMap(menuDecoration, menuDecoration.posX, menuDecoration.posY);
        decorationList.Add(menuDecoration);

        // The car mission object sits at the fixed cell (3, -5), outside the grid, and is neither
        // stamped into gridMap nor added to decorationList.
        this.carMissionDecoration = SpawnDecoration("CarMission", 3, -5, DecorationDirection.LeftTop) as CarMissionDecoration;
        //Spawn Banner
        SpawnNameDecoration(userData);
        //Spawn Carpet
    
        SpawnCarpet(userData);

        // Broadcasts that the room starts outside edit mode, after every object exists.
        SimpleBroadcastEvent.SetEditMode(false);
    }

    /// <summary>
    /// Places one staff member per active staff entry. Each takes the supplier's next free staff
    /// position, which is then marked unavailable so the next entry gets a different one. When none
    /// of the position's four neighbours is an empty grid cell, the supplier's walk node is passed
    /// as a fallback; otherwise null is passed.
    /// </summary>
    private void SpawnStaffs(SupplierDecoration supplier , UserBaseData userData)
    {
        foreach (var dic in userData.dictActiveStaff)
        {
            StaffPosition staffPos = supplier.GetAvaiableStaffPosition();
            Node otherNode = null;

            List<Node> neighbour = GetNeighboursNode(new Node(staffPos.mapX, staffPos.mapY));
            Node node = neighbour.Find(n => GetGridMapIndex(n.x, n.y) == 0);
            if ( node == null)
                otherNode = supplier.GetAvailableStaffWalkNode();
            
            unitController.CreateStaff(staffPos.mapX , staffPos.mapY , staffPos.direction , otherNode, dic.Value);
            staffPos.available = false;
        }
    }

    /// <summary>
    /// Walks the grid in square shells of growing size k, filling the cells where the larger
    /// coordinate equals k: first (0,k) up to (k,k), then (k,k-1) down to (k,0). Shell 1, for
    /// example, gives (0,1), (1,1), (1,0). listFloorData and floorList share this order, and each
    /// floor's index is its position plus one. Both loops bound by maxX, so maxX * maxX entries are
    /// read.
    /// </summary>
    private void SpawnFloors(List<int> _floorList)
    {
        int index = 0;
       
        for (int x = 0; x < maxX; x++)
        {
            for (int y = 0; y <= x; y++)
            {
                SpawnFloor(index + 1, y, x, _floorList[index]);
                index++;
            }

            for (int y = x - 1; y >= 0; y--)
            {
                SpawnFloor(index + 1, x, y, _floorList[index]);
                index++;
            }
        }
    }

    /// <summary>
    /// Creates a node and a Wall for each cell of both walls, reading wallpaper ids by position:
    /// left wall x at (x, maxY - 1), right wall y at (maxX - 1, y).
    /// </summary>
    private void SpawnWalls(List<int> _lWallList, List<int> _rWallList)
    {
        wallLeftMap = new Node[maxY];
        wallRightMap = new Node[maxX];
        
        for (int x = 0; x < maxY; x++)
        {
            wallLeftMap[x] = new Node(x, maxY - 1);
            wallLeftMap[x].index = 0;
            SpawnWallLeft(x, x, maxY - 1, _lWallList[x]);
        }

        for (int y = 0; y < maxX; y++)
        {
            wallRightMap[y] = new Node(maxX - 1, y);
            wallRightMap[y].index = 0;
            SpawnWallRight(y, maxX - 1, y, _rWallList[y]);
        }
    }

    /// <summary>
    /// Loads the WallLeft prefab from the "ingameobject" bundle, initialises it with its index and
    /// wallpaper id, and keeps it in wallLeftList in creation order.
    /// </summary>
    private void SpawnWallLeft(int index, int x, int y, int wallpaperId)
    {
        Wall wall = GameObject.Instantiate(Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", "WallLeft", typeof(GameObject)) as GameObject).GetComponent<Wall>();
        wall.Init(index, x, y, WallDecorationDirection.Left, wallpaperId);

        if (wall != null)
        {
            wall.transform.parent = sceneTransform;
            wallLeftList.Add(wall);
        }
    }

    /// <summary>
    /// Right-wall counterpart of SpawnWallLeft, using the WallRight prefab and wallRightList.
    /// </summary>
    private void SpawnWallRight(int index, int x, int y, int wallpaperId)
    {
        Wall wall = GameObject.Instantiate(Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", "WallRight", typeof(GameObject)) as GameObject).GetComponent<Wall>();
        wall.Init(index, x, y, WallDecorationDirection.Right, wallpaperId);

        if (wall != null)
        {
            wall.transform.parent = sceneTransform;
            wallRightList.Add(wall);
        }
    }

    /// <summary>
    /// Besides spawning the floor object, resets the cell's occupancy to 0 so a fresh floor always
    /// starts empty.
    /// </summary>
    private void SpawnFloor(int index, int x, int y,int tileId)
    {
        Floor floor = GameObject.Instantiate(Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", "Floor", typeof(GameObject)) as GameObject).GetComponent<Floor>();
        floor.Init(index, x, y,tileId);

        if(floor != null)
        {
            floor.transform.parent = sceneTransform;
            this.floorList.Add(floor);
        }
        SetGridMapIndex(x, y, 0);
    }

    /// <summary>
    /// Creates a decoration from saved instance data using the prefab named by the decoration's
    /// resource name. Returns null when the prefab has no IsoGameObject, and also returns null when
    /// the instance lacks a Decoration component. An exact PetDecoration is initialised through a
    /// PetDecoration reference so its own Init overload is chosen.
    /// </summary>
    public Decoration SpawnDecoration(DecorationInstanceData decorationInstance)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", decorationInstance.decoration.GetResourcesName(), typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnDecoration >> Template is null.");
            return null;
        }

        Decoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<Decoration>();
        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;
            if (decoration.GetType() == typeof(PetDecoration))
            {
                (decoration as PetDecoration).Init(decorationInstance);
            }
            else
            {
                decoration.Init(decorationInstance);
            }
        }
        return decoration;
    }

    /// <summary>
    /// Facility counterpart: loads the prefab named by the facility data and initialises the
    /// FacilityDecoration from the instance data.
    /// </summary>
    public FacilityDecoration SpawnDecoration(FacilityInstanceData facilityInstance)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", facilityInstance.facility.GetResourcesName(), typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnDecoration >> Template is null.");
            return null;
        }

        FacilityDecoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<FacilityDecoration>();
        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;
            decoration.Init(facilityInstance);
        }
        return decoration;
    }

    /// <summary>
    /// Creates a decoration from a prefab name and assigns the given id before Init places it at
    /// (0,0); pets face LeftBottom, everything else LeftTop.
    /// </summary>
    public Decoration SpawnDecoration(string name, int id)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", name, typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnDecoration >> Template is null.");
            return null;
        }

        Decoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<Decoration>();
        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;
            decoration.id = id;
            if (decoration.GetType() == typeof(PetDecoration))
            {
                (decoration as PetDecoration).Init(0, 0, DecorationDirection.LeftBottom);
            }
            else
            {
                decoration.Init(0, 0, DecorationDirection.LeftTop);
            }
        }

        return decoration;
    }

    /// <summary>
    /// Places a named prefab at (x, y) facing direction. The exact types Inventory, Supplier,
    /// Fridge, CarMission and Facility use their own three-argument Init and ignore movable and
    /// storable; every other type passes them through, as the carpet does with false and false.
    /// </summary>
    public Decoration SpawnDecoration(string name, int x, int y, DecorationDirection direction, bool movable = true, bool storable = true)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", name, typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnDecoration >> Template is null.");
            return null;
        }

        Decoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<Decoration>();
        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;
            if(decoration.GetType() == typeof(InventoryDecoration))
            {
                (decoration as InventoryDecoration).Init(x, y, direction);
            }
            else if (decoration.GetType() == typeof(SupplierDecoration))
            {
                (decoration as SupplierDecoration).Init(x, y, direction);
            }
            else if (decoration.GetType() == typeof(FridgeDecoration))
            {
                (decoration as FridgeDecoration).Init(x, y, direction);
            }
            else if (decoration.GetType() == typeof(CarMissionDecoration))
            {
                (decoration as CarMissionDecoration).Init(x, y, direction);
            }
            else if (decoration.GetType() == typeof(FacilityDecoration))
            {
                (decoration as FacilityDecoration).Init(x, y, direction);
            }
            else
            {
                decoration.Init(x, y, direction, movable, storable);
            }
            
        }

        return decoration;
    }


    /// <summary>
    /// Wall decoration from saved instance data, mirroring the floor-decoration loader.
    /// </summary>
    public WallDecoration SpawnWallDecoration(DecorationInstanceData decorationInstance)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", decorationInstance.decoration.GetResourcesName(), typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnWallDecoration >> Template is null.");
            return null;
        }

        WallDecoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<WallDecoration>();
        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;
            decoration.Init(decorationInstance);
        }
        return decoration;
    }

    /// <summary>
    /// Creates an unplaced wall decoration at (0,0) on the left wall; unlike the floor version, the
    /// id is set after Init runs.
    /// </summary>
    public WallDecoration SpawnWallDecoration(string name, int id)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", name, typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnWallDecoration >> Template is null.");
            return null;
        }

        WallDecoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<WallDecoration>();
        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;
            decoration.Init(0, 0, WallDecorationDirection.Left);
            decoration.id = id;
        }
        
        return decoration;
    }

    /// <summary>
    /// Places a named wall prefab; MenuDecoration takes the direction, NameDecoration's Init takes
    /// only the position, and any other type uses the base Init with the direction.
    /// </summary>
    public WallDecoration SpawnWallDecoration(string name, int x, int y, WallDecorationDirection direction)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", name, typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnDecoration >> Template is null.");
            return null;
        }

        WallDecoration decoration = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<WallDecoration>();

        if (decoration != null)
        {
            decoration.transform.parent = sceneTransform;

            if (decoration.GetType() == typeof(MenuDecoration))
            {
                (decoration as MenuDecoration).Init(x, y, direction);
            }
            else if (decoration.GetType() == typeof(NameDecoration))
            {
                (decoration as NameDecoration).Init(x, y);
            }
            else
            {
                decoration.Init(x, y, direction);
            }
        }
        return decoration;
    }


    /// <summary>
    /// Creates an unplaced wallpaper object at (0,0) on the left wall, tagged with the given id.
    /// </summary>
    public Wallpaper SpawnWallpaper(string name, int id)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", name, typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnWallpaper >> Template is null.");
            return null;
        }

        Wallpaper wallpaper = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<Wallpaper>();
        if (wallpaper != null)
        {
            wallpaper.transform.parent = sceneTransform;
            wallpaper.Init(0, 0, WallDecorationDirection.Left);
            wallpaper.id = id;
        }
        return wallpaper;
    }

    /// <summary>
    /// Creates an unplaced floor tile object at (0,0), tagged with the given id.
    /// </summary>
    public FloorTile SpawnFloorTile(string name, int id)
    {
        IsoGameObject template = (Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", name, typeof(GameObject)) as GameObject).GetComponent<IsoGameObject>();
        if (template == null)
        {
            Debug.Log("SpawnFloorTile >> Template is null.");
            return null;
        }

        FloorTile floorTile = (GameObject.Instantiate(template) as IsoGameObject).GetComponent<FloorTile>();
        if (floorTile != null)
        {
            floorTile.transform.parent = sceneTransform;
            floorTile.Init(0, 0);
            floorTile.id = id;
        }
        return floorTile;
    }

    /// <summary>
    /// Replaces the banner, preferring tempBannerId over the saved id and loading prefab "Banner_"
    /// plus that id. The banner sits at (maxX + 3, maxY), beyond the grid, for example (11, 8) in
    /// an 8 by 8 room. Only a replacement sets changeNameDeco; the first spawn does not.
    /// </summary>
    public WallDecoration SpawnNameDecoration(UserBaseData userData)
    {
        if(this.nameDecoration != null)
        {
            GameObject.Destroy(this.nameDecoration.gameObject);
            changeNameDeco = true;
        }

        int bannerId = tempBannerId != -1 ? tempBannerId : userData.bannerId;
        this.nameDecoration = SpawnWallDecoration("Banner_" + bannerId, userData.maxX + 3, userData.maxY, WallDecorationDirection.Right) as NameDecoration;
        this.nameDecoration.SetName(userData.name);
        return this.nameDecoration;
    }

    /// <summary>
    /// Replaces the carpet at the door cell, preferring tempCarpetId, and makes it neither movable
    /// nor storable. Its instanceId is set to -7, the value the overlap checks compare against to
    /// skip testing the carpet against itself. Setting the lowest sprite sorting order draws it
    /// beneath the other objects.
    /// </summary>
    public Decoration SpawnCarpet(UserBaseData userData)
    {
        if (this.carpet != null)
        {
            GameObject.Destroy(this.carpet.gameObject);
            this.carpet = null;
            changeCarpet = true;
        }

        int carpetId = tempCarpetId != -1 ? tempCarpetId : userData.carpetId;
        this.carpet = SpawnDecoration("Carpet_" + carpetId, GetDoorNode().x , GetDoorNode().y, DecorationDirection.RightTop, false, false);
        
        this.carpet.instanceId = -7;
		this.carpet.SetLowestSpriteSortingOrder();
        return this.carpet;
    }

    /// <summary>
    /// Switches edit mode and clears all highlights. Entering removes every unit and resets tables
    /// and staff positions. Leaving drops any held object, re-enables colliders, recounts seats,
    /// respawns staff and flushes pending edits and room data. With withMainScene false the main
    /// scene's own mode is left untouched.
    /// </summary>
    public void SetEditMode(bool _isEditMode, bool withMainScene = true)
    {
        if (isEditMode == _isEditMode)
            return;

        this.isEditMode = _isEditMode;
        if (withMainScene)
            mainScene.SetEditMode(_isEditMode);
       
        FreeAll();

        foreach (Floor floor in this.floorList)
        {
            floor.InEditMode(_isEditMode);
        }

        foreach (IsoGameObject isoGO in this.decorationList)
        {
            isoGO.isEditMode = this.isEditMode;
        }

        if (isEditMode)
        {
            // maxCustomer drops to 0 here and is rebuilt from chair counts on leaving, so seat
            // totals always reflect the final layout.
            unitController.ClearAllUnit();
            unitController.maxCustomer = 0;
            foreach (IsoGameObject isoGO in this.decorationList)
            {
                if (isoGO.GetType() == typeof(TableAndChairs))
                {
                    TableAndChairs tableAndChair = (TableAndChairs)isoGO;
                    tableAndChair.ResetTableAndChair();
                }
                else if (isoGO.GetType() == typeof(SupplierDecoration))
                {
                    SupplierDecoration _supplier = (SupplierDecoration)isoGO;
                    _supplier.ResetStaffPosition();
                }
            }
        }
        else
        {
            mainScene.inputController.DropCheck();
            SetDecorationColliderActive(true);

            foreach (IsoGameObject isoGO in this.decorationList)
            {
                if (isoGO.GetType() == typeof(TableAndChairs))
                {
                    TableAndChairs tableAndChair = (TableAndChairs)isoGO;
                    unitController.maxCustomer += tableAndChair.ChairCount();
                }
                else if (isoGO.GetType() == typeof(SupplierDecoration))
                {
                    SupplierDecoration supplier = (SupplierDecoration)isoGO;
                    // Staff are respawned from the global user data, using positions that were
                    // reset when edit mode was entered.
                    SpawnStaffs(supplier , Singleton<GameDataManager>.Instance.userData);
                }
            }

            // Sends the queued per-object edits before the room-data upload below.
            EditEndToServer();
      
            if(setRoomData)
            {
                setRoomData = false;

                // Builds comma-separated id lists in floorList and wall-list order, for example
                // tiles 3, 3, 5 become "3,3,5" once the trailing comma is trimmed; the server can
                // match ids to cells only by that order.
                string floorTileIds = string.Empty;
                foreach (Floor floor in floorList)
                {
                    floorTileIds += floor.id;
                    floorTileIds += ",";
                }

                string wallPaperIdsRight = string.Empty;
                foreach (Wall w in wallRightList)
                {
                    wallPaperIdsRight += w.id;
                    wallPaperIdsRight += ",";
                }

                string wallPaperIdsLeft = string.Empty;
                foreach (Wall w in wallLeftList)
                {
                    wallPaperIdsLeft += w.id;
                    wallPaperIdsLeft += ",";
                }

                // A successful upload path discards the fill-all backups, so they can no longer be
                // restored, and the edit buttons are turned off.
                if (tempFloorList.Count > 0 )
                {
                    tempFloorList.Clear();
                    mainScene.SetEditButtonActive(false, false, false, false);
                }
                if (tempWallLeftList.Count > 0)
                {
                    tempWallLeftList.Clear();
                    mainScene.SetEditButtonActive(false, false, false, false);
                }
                if (tempWallRightList.Count > 0)
                {
                    tempWallRightList.Clear();
                    mainScene.SetEditButtonActive(false, false, false, false);
                }
               
                // Drops the trailing comma, which requires every list to hold at least one entry.
                floorTileIds = floorTileIds.Substring(0, floorTileIds.Length - 1);
                wallPaperIdsLeft = wallPaperIdsLeft.Substring(0, wallPaperIdsLeft.Length - 1);
                wallPaperIdsRight = wallPaperIdsRight.Substring(0, wallPaperIdsRight.Length - 1);

                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("floor_data", floorTileIds);
                data.Add("wall_data_l", wallPaperIdsLeft);
                data.Add("wall_data_r", wallPaperIdsRight);
                Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/user/set-room-data", data , mainScene);
            }
        }

        // The banner and carpet requests send the ids stored in the global user data, not
        // tempBannerId or tempCarpetId, and run on either mode change.
        if (changeNameDeco)
        {
            changeNameDeco = false;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("id", Singleton<GameDataManager>.Instance.userData.bannerId.ToString());
            Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/user/edit-banner", data, mainScene);
        }
        if (changeCarpet)
        {
            changeCarpet = false;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("id", Singleton<GameDataManager>.Instance.userData.carpetId.ToString());
            Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/user/edit-carpet", data, mainScene);
        }


        SimpleBroadcastEvent.SetEditMode(_isEditMode);
    }

    /// <summary>
    /// Clears the object's footprint to 0; after a rotation the footprint of the last direction is
    /// used, because that is the one still stamped in the grid.
    /// </summary>
    public void FreeGridMap(IsoGameObject isoGO)
    {
        Decoration decoration = isoGO as Decoration as Decoration;
        List<CoordinateNode> coordinates = decoration.hasRotated ? decoration.GetCoordinatesByLastDirection() : decoration.GetCurrentCoordinates();

        foreach (CoordinateNode coord in coordinates)
        {
            SetGridMapIndex(coord.x, coord.y, 0);
        }
    }

    /// <summary>
    /// Returns true when a candidate footprint would touch the carpet, leave the grid, or cover a
    /// cell held by another instance. The carpet test is skipped for the carpet itself, id -7. A
    /// cell already holding the object's own id counts as free, so re-dropping in place passes:
    /// with instanceId 12, a cell holding 12 passes and one holding 15 fails.
    /// </summary>
    public bool DecorationIsOutOfRangeOrIsOverLap(IsoGameObject isoGO, List<CoordinateNode> coordinates)
    {
        Decoration decoration = isoGO as Decoration as Decoration;
        if (decoration.instanceId != -7)
            if (this.carpet.GetCurrentCoordinates().Intersect(coordinates, coordNodeComparer).Count() > 0)
                return true;

        foreach (CoordinateNode coord in coordinates)
        {
            int index = GetGridMapIndex(coord.x, coord.y);
            if (index == -1)
                return true;
            if (index != 0 && index != decoration.instanceId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the decoration to (newX, newY) in its current direction and stamps its instanceId over
    /// the new footprint, silently skipping cells off the grid. It then marks the footprint's empty
    /// cells walkable. Old cells are not cleared, so callers free the previous footprint first.
    /// </summary>
    public void UpdateGridMap(IsoGameObject isoGO , int newX, int newY)
    {
        Decoration decoration = isoGO as Decoration as Decoration;
        decoration.SetPosition(newX, newY, decoration.currentDirection);

        List<CoordinateNode> coordinates = decoration.GetCurrentCoordinates();

        foreach (CoordinateNode coord in coordinates)
        {
            SetGridMapIndex(coord.x, coord.y, isoGO.instanceId);
        }

        List<CoordinateNode> noneCoordinates = decoration.GetEmptyCoordinates();

        foreach (CoordinateNode coord in noneCoordinates)
        {
            Node node = GetGridMapNode(coord.x, coord.y);
            if(node != null)
            {
                node.walkable = true;
            }
        }
    }

    /// <summary>
    /// Returns null for any cell outside 0..maxX-1 and 0..maxY-1 instead of throwing.
    /// </summary>
    public Node GetGridMapNode(int x  ,int y)
    {
        if (x < 0 || y < 0 || x > maxX - 1 || y > maxY - 1)
            return null;
        
        return gridMap[x, y];
    }

    /// <summary>
    /// Out-of-range cells report -1, which the overlap checks treat as blocked.
    /// </summary>
    public int GetGridMapIndex(int x, int y)
    {
        if (x < 0 || y < 0 || x > maxX - 1 || y > maxY - 1)
            return -1;

        return gridMap[x, y].index;
    }

    /// <summary>
    /// Writes outside the grid are ignored, so footprints hanging off the edge are stamped only
    /// where they fit.
    /// </summary>
    void SetGridMapIndex(int x , int y ,int index)
    {
        if (x < 0 || y < 0 || x > maxX - 1 || y > maxY - 1)
            return;
        
        gridMap[x,y].index = index;
    }

    /// <summary>
    /// Restores the stored grid position and, when the object has been rotated, its previous
    /// direction; decorations and wall decorations are handled separately because they use
    /// different direction types.
    /// </summary>
    public void ReturnToOldPosition(IsoGameObject isoGO)
    {
        if (isoGO.GetType() == typeof(Decoration) || isoGO.GetType().IsSubclassOf(typeof(Decoration)))
        {
            Decoration decoration = isoGO as Decoration as Decoration;
            decoration.SetPosition(decoration.posX, decoration.posY, decoration.hasRotated ? decoration.lastDirection : decoration.currentDirection);
        }
        else if (isoGO.GetType() == typeof(WallDecoration) || isoGO.GetType().IsSubclassOf(typeof(WallDecoration)))
        {
            WallDecoration decoration = isoGO as WallDecoration as WallDecoration;
            decoration.SetPosition(decoration.posX, decoration.posY, decoration.hasRotated ? decoration.lastDirection : decoration.currentDirection);
        }
    }

    /// <summary>
    /// Wall counterpart of FreeGridMap, clearing the last-direction footprint after a rotation.
    /// </summary>
    public void FreeWallMap(IsoGameObject isoGO)
    {
        WallDecoration decoration = isoGO as WallDecoration as WallDecoration;
        List<CoordinateNode> coordinates = decoration.hasRotated ? decoration.GetCoordinatesByLastDirection() : decoration.GetCurrentCoordinates();

        foreach (CoordinateNode coord in coordinates)
        {
            SetWallMapIndex(coord.x, coord.y, 0);
        }
    }

    /// <summary>
    /// Same rule as the floor check: -1 means not a wall cell and any other nonzero id blocks.
    /// There is no carpet test for walls.
    /// </summary>
    public bool WallDecorationIsOutOfRangeOrIsOverLap(IsoGameObject isoGO, List<CoordinateNode> coordinates)
    {
        WallDecoration decoration = isoGO as WallDecoration;

        foreach (CoordinateNode coord in coordinates)
        {
            int index = GetWallMapIndex(coord.x, coord.y);
            if (index == -1)
                return true;
            if (index != 0 && index != decoration.instanceId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the wall decoration and stamps its id into the wall maps; wall cells have no walkable
    /// flag, so nothing else changes.
    /// </summary>
    public void UpdateWallMap(IsoGameObject isoGO, int newX, int newY)
    {
        WallDecoration decoration = isoGO as WallDecoration as WallDecoration;
        decoration.SetPosition(newX, newY, decoration.currentDirection);

        List<CoordinateNode> coordinates = decoration.GetCurrentCoordinates();

        foreach (CoordinateNode coord in coordinates)
        {
            SetWallMapIndex(coord.x, coord.y, isoGO.instanceId);
        }
    }

    /// <summary>
    /// Maps a grid cell to its wall slot: row maxY - 1 reads the left wall at x, column maxX - 1
    /// reads the right wall at y, and the shared corner reads the left wall. Any cell off both
    /// walls returns -1.
    /// </summary>
    public int GetWallMapIndex(int x, int y)
    {
        if (x < 0 || y < 0 || x > maxX - 1 || y > maxY - 1)
            return -1;

        if(y == maxY -1)
        {
            return wallLeftMap[x].index;
        }
        else if(x == maxX -1)
        {
            return wallRightMap[y].index;
        }

        return -1;
    }

    /// <summary>
    /// The corner (maxX - 1, maxY - 1) belongs to both walls, so both entries are written to keep
    /// them in agreement; cells on neither wall line are ignored.
    /// </summary>
    void SetWallMapIndex(int x, int y, int index)
    {
        if(x == maxX-1 && y == maxY-1)
        {
            wallLeftMap[x].index = index;
            wallRightMap[y].index = index;
        }
        else if(y == maxY - 1)
        {
            wallLeftMap[x].index = index;
        }
        else if (x == maxX - 1)
        {
            wallRightMap[y].index = index;
        }

    }

    /// <summary>
    /// Changes the tile at one position and flags the room for upload; no backup is kept, so
    /// FillAllResponse cannot undo this.
    /// </summary>
    public void UpdateFloorTile(int id , int x , int y)
    {
        setRoomData = true;

        foreach(Floor floor in this.floorList)
        {
            if(floor.posX == x && floor.posY == y)
            {
                floor.SetAndChangeFloorTile(id);
            }
        }
    }

    /// <summary>
    /// Saves every floor's current id in floorList order before painting all floors with the new
    /// tile; repeated calls keep appending to the backup.
    /// </summary>
    public void FillAllFloorTiles(int id)
    {
        setRoomData = true;

        foreach (Floor floor in this.floorList)
        {
            tempFloorList.Add(floor.id);
            floor.SetAndChangeFloorTile(id);
        }
    }

    /// <summary>
    /// ok discards every backup. Otherwise floor tiles are restored, while wallpapers are restored
    /// only when both wall backups are non-empty, which is the state FillAllWallpapers leaves.
    /// </summary>
    public void FillAllResponse(bool ok)
    {
        if(ok)
        {
            tempFloorList.Clear();
            tempWallLeftList.Clear();
            tempWallRightList.Clear();
        }
        else
        {
            if (tempFloorList.Count > 0)
            {
                ReturnOldFloorTiles();
            }
            if (tempWallLeftList.Count > 0 && tempWallRightList.Count > 0)
            {
                ReturnOldWallpapers();
            }
        }
    }

    /// <summary>
    /// Restores tile ids by position, pairing backup entry i with floorList[i], then empties the
    /// backup.
    /// </summary>
    public void ReturnOldFloorTiles()
    {
        for (int i = 0; i < tempFloorList.Count; i++)
        {
            var floor = floorList.ElementAt(i);
            if (floor != null)
            {
                floor.SetAndChangeFloorTile(tempFloorList.ElementAt(i));
            }
        }

        tempFloorList.Clear();
    }

    /// <summary>
    /// A left-wall cell is matched by x and a right-wall cell by y, since the other coordinate is
    /// fixed along each wall.
    /// </summary>
    public void UpdateWallpaper(int id , int x, int y , WallDecorationDirection dir)
    {
        setRoomData = true;
        if (dir == WallDecorationDirection.Left)
        {
            foreach (Wall wall in this.wallLeftList)
            {
                if (wall.posX == x)
                {
                    wall.SetAndChangeWallpaper(id, WallDecorationDirection.Left);
                }
            }
        }
        if (dir == WallDecorationDirection.Right)
        {
            foreach (Wall wall in this.wallRightList)
            {
                if (wall.posY == y)
                {
                    wall.SetAndChangeWallpaper(id, WallDecorationDirection.Right);
                }
            }
        }
    }

    /// <summary>
    /// Saves each wall's current id, left then right, before applying the new wallpaper to every
    /// wall.
    /// </summary>
    public void FillAllWallpapers(int id)
    {
        setRoomData = true;

        foreach (Wall wall in this.wallLeftList)
        {
            tempWallLeftList.Add(wall.id);
            wall.SetAndChangeWallpaper(id, WallDecorationDirection.Left);
        }

        foreach (Wall wall in this.wallRightList)
        {
            tempWallRightList.Add(wall.id);
            wall.SetAndChangeWallpaper(id, WallDecorationDirection.Right);
        }
    }

    /// <summary>
    /// Restores each wall by list position from the matching backup, then clears both backups.
    /// </summary>
    public void ReturnOldWallpapers()
    {
        for (int i = 0; i < tempWallLeftList.Count; i++)
        {
            var wall = wallLeftList.ElementAt(i);
            if (wall != null)
            {
                wall.SetAndChangeWallpaper(tempWallLeftList.ElementAt(i), WallDecorationDirection.Left);
            }
        }
        for (int i = 0; i < tempWallRightList.Count; i++)
        {
            var wall = wallRightList.ElementAt(i);
            if (wall != null)
            {
                wall.SetAndChangeWallpaper(tempWallRightList.ElementAt(i), WallDecorationDirection.Right);
            }
        }

        tempWallLeftList.Clear();
        tempWallRightList.Clear();
    }

    /// <summary>
    /// Highlights what a placement of target at (x, y) would touch, without changing any map. Every
    /// other object whose footprint meets the preview is blocked and the rest are freed. Covered
    /// floor or wall cells show blocked when anything overlaps or the preview leaves the grid;
    /// floors also show blocked on carpet overlap. Wallpapers take neither path.
    /// </summary>
    public void CheckDecorationPoision(IsoGameObject target , int x, int y)
    {
        bool isDecoration = target.GetType() == typeof(Decoration) || target.GetType().IsSubclassOf(typeof(Decoration));
        bool isWallDecoration = (target.GetType() == typeof(WallDecoration) || target.GetType().IsSubclassOf(typeof(WallDecoration))) && target.GetType() != typeof(Wallpaper);
        
        if (!isDecoration && !isWallDecoration)
            return;

        List<CoordinateNode> previewCoordinates = target.PreviewCoordinates(x, y);

        // Only upper bounds are tested here; for example a cell x of maxX counts as out of range.
        bool IsOutRange = previewCoordinates.Exists(coord => coord.x > maxX - 1 || coord.y > maxY - 1);
        bool IsOverLapCarpet = target.instanceId == -7 ? false : this.carpet.GetCurrentCoordinates().Intersect(previewCoordinates,coordNodeComparer).Count() > 0;

        if (isDecoration)
        {
            // Any object of Decoration type or derived from it is tested, including the fridge,
            // supplier and facilities.
            List<IsoGameObject> isoIconList = decorationList.Where(d => (d.GetType() == typeof(Decoration) || d.GetType().IsSubclassOf(typeof(Decoration)))).ToList();
            bool isOverLap = false;
            foreach (IsoGameObject isoIcon in isoIconList)
            {
                List<CoordinateNode> currentCoordinates = isoIcon.GetCurrentCoordinates();
                bool overlap = isoIcon.instanceId != target.instanceId && currentCoordinates.Intersect(previewCoordinates, coordNodeComparer).Count() > 0;
                if (overlap)
                    (isoIcon as Decoration).Block();
                else
                    (isoIcon as Decoration).Free();

                if (!isOverLap)
                    isOverLap = overlap;
            }

            foreach (Floor floor in this.floorList)
            {
                bool overlap = floor.GetCurrentCoordinates().Intersect(previewCoordinates, coordNodeComparer).Count() > 0;
                if (overlap)
                {
                    if (isOverLap || IsOutRange || IsOverLapCarpet)
                        floor.Block();
                    else
                        floor.Preview();
                }
                else
                {
                    floor.Free();
                }
            }

        }else if(isWallDecoration)
        {
            // Wall-side overlap counts toward a wall only when the anchor (x, y) lies on that
            // wall's line; y == maxY - 1 is the left wall and x == maxX - 1 the right.
            List<IsoGameObject> isoWallIconList = decorationList.Where(d => (d.GetType() == typeof(WallDecoration) || d.GetType().IsSubclassOf(typeof(WallDecoration)))).ToList();
           
            bool isOverLapLeft = false;
            bool isOverLapRight = false;

            foreach (IsoGameObject isoWallIcon in isoWallIconList)
            {
                List<CoordinateNode> currentCoordinates = isoWallIcon.GetCurrentCoordinates();
                bool overlap = isoWallIcon.instanceId != target.instanceId && currentCoordinates.Intersect(previewCoordinates, coordNodeComparer).Count() > 0;
                if (overlap)
                    (isoWallIcon as WallDecoration).Block();
                else
                    (isoWallIcon as WallDecoration).Free();

                
                if (!isOverLapLeft && y == maxY -1)
                {
                    isOverLapLeft = overlap;
                }

                if (!isOverLapRight && x == maxX -1)
                {
                    isOverLapRight = overlap;
                }
            }

            foreach (Wall wall in this.wallLeftList)
            {               
                bool overlap = wall.GetCurrentCoordinates().Intersect(previewCoordinates, coordNodeComparer).Count() > 0;
                if (overlap)
                {
                    if (isOverLapLeft || IsOutRange)
                        wall.Block();
                    else
                        wall.Preview();
                }
                else
                {
                    wall.Free();
                }
            }
            foreach (Wall wall in this.wallRightList)
            {
                bool overlap = wall.GetCurrentCoordinates().Intersect(previewCoordinates, coordNodeComparer).Count() > 0;
                if (overlap)
                {
                    if (isOverLapRight || IsOutRange)
                        wall.Block();
                    else
                        wall.Preview();
                }
                else
                {
                    wall.Free();
                }
            }
        }
    }
    /// <summary>
    /// Highlights the single floor or wall cell at (x, y) for an exact FloorTile or Wallpaper
    /// target and clears every other cell.
    /// </summary>
    public void CheckWallpaperFloorTilePoision(IsoGameObject target, int x, int y)
    {
        bool isFloorTile = target.GetType() == typeof(FloorTile);
        bool isWallpaper = target.GetType() == typeof(Wallpaper);

        if (!isFloorTile && !isWallpaper)
            return;


        if (isFloorTile)
        {
            foreach (Floor floor in this.floorList)
            {
                if (floor.posX == x && floor.posY == y)
                {
                    floor.Preview();
                }
                else
                {
                    floor.Free();
                }
            }
        }
        else if (isWallpaper)
        {
            foreach (Wall wall in this.wallLeftList)
            {
                if (wall.posX == x && wall.posY == y)
                {
                    wall.Preview();
                }
                else
                {
                    wall.Free();
                }
            }
            foreach (Wall wall in this.wallRightList)
            {
                if (wall.posX == x && wall.posY == y)
                {
                    wall.Preview();
                }
                else
                {
                    wall.Free();
                }
            }
        }

    }

    /// <summary>
    /// Clears block and preview highlights on every decoration, floor and wall, so no stale colour
    /// survives a mode change.
    /// </summary>
    public void FreeAll()
    {
        foreach (IsoGameObject isoGO in this.decorationList)
        {
            if (isoGO.GetType() == typeof(Decoration) || isoGO.GetType().IsSubclassOf(typeof(Decoration)))
            {
                (isoGO as Decoration).Free();
            }
            else if (isoGO.GetType() == typeof(WallDecoration) || isoGO.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                (isoGO as WallDecoration).Free();
            }
        }

        foreach (Floor floor in this.floorList)
        {           
                floor.Free();       
        }

        foreach (Wall wall in this.wallLeftList)
        {
            wall.Free();
        }

        foreach (Wall wall in this.wallRightList)
        {
            wall.Free();
        }
    }

    /// <summary>
    /// Returns the up-to-four orthogonal neighbours inside the grid, in the order left, down, up,
    /// right; diagonals are skipped. For example (0,0) yields (0,1) then (1,0). Passing a map
    /// returns nodes from that copy, which CheckCanWalk uses so its costs never touch gridMap.
    /// </summary>
    public List<Node> GetNeighboursNode(Node node, Node[,] map = null)
    {
        List<Node> neighbours = new List<Node>();
       
        Node[,] compareMap = map != null ? map : gridMap;

        for (int compX = -1; compX <= 1; compX++)
        {
            for (int compY = -1; compY <= 1; compY++)
            {
                if (compX == 0 && compY == 0)
                {
                    continue;
                }

                if (compX != 0 && compY != 0)
                {
                    continue;
                }

                int checkX = node.x + compX;
                int checkY = node.y + compY;

                if (checkX >= 0 && checkX < this.maxX && checkY >= 0 && checkY < this.maxY)
                {
                    neighbours.Add(compareMap[checkX, checkY]);
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Returns the first available chair found in decorationList order, or null when every table is
    /// full.
    /// </summary>
    public TableAndChairs.Chair GetAvaiableChair()
    {
        foreach (IsoGameObject isoGO in this.decorationList)
        {
            if (isoGO.GetType() == typeof(TableAndChairs))
            {
                TableAndChairs tableAndChair = (TableAndChairs)isoGO;
                TableAndChairs.Chair availableChair = tableAndChair.GetAvaiableChair();
                if (availableChair != null)
                {
                    if (availableChair.available)
                        return availableChair;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Each entry's mainIsoObj must carry an IsoBoxCollider, because the result is used without a
    /// null check.
    /// </summary>
    public void SetDecorationColliderActive(bool active)
    {
        foreach (IsoGameObject isoGO in this.decorationList)
        {
            IsoBoxCollider collider = isoGO.mainIsoObj.GetComponent<IsoBoxCollider>();
            collider.enabled = active;
        }
    }

    /// <summary>
    /// Samples random grid cells until one is reachable from the door cell, so the loop never ends
    /// if no sampled cell is reachable.
    /// </summary>
    public Node GetAvaiableNode(int _x, int _y)
    {
        bool isAvailable = false;
        Node node = null;
        while (!isAvailable)
        {
            node = gridMap[UnityEngine.Random.Range(0, maxX - 1), UnityEngine.Random.Range(0, maxY - 1)];
            isAvailable = CheckCanWalk(GetDoorNode(), node);
        }
        return node;
    }

    /// <summary>
    /// The door is fixed at cell (0, 5), so rooms need maxY of at least 6.
    /// </summary>
    public Node GetDoorNode()
    {
        return gridMap[0, 5];
    }


    /// <summary>
    /// Maps an object's exact type to the type tag used both as part of the pending-edit key and as
    /// the "type" field sent to the server; subclasses of the listed types fall through to
    /// "decoration".
    /// </summary>
    private string GetTypeString(IsoGameObject isoGO)
    {
        if (isoGO.GetType() == typeof(FacilityDecoration))
        {
            return "facility";
        }
        else if (isoGO.GetType() == typeof(InventoryDecoration))
        {
            return "inventory";
        
        }else if (isoGO.GetType() == typeof(FridgeDecoration))
        {
            return "fridge";

        }else if (isoGO.GetType() == typeof(SupplierDecoration))
        {
            return "supplier";
        
        }else if (isoGO.GetType() == typeof(MenuDecoration))
        {
            return "menu";
        
        }else
        {
            return "decoration";
        }
    }

    #region Tutorial
    /// <summary>
    /// Renames the banner only if one has been spawned.
    /// </summary>
    public void SetNameDecorationName(string name)
    {
        if (this.nameDecoration != null)
        {
            this.nameDecoration.SetName(name);
        }
    }

    /// <summary>
    /// Attaches the first facility instance to each exact FacilityDecoration and the first
    /// table-and-chairs instance to each exact TableAndChairs in the room.
    /// </summary>
    public void FinishTutorialStepShop()
    {
        foreach (IsoGameObject isoGO in decorationList)
        {
            if (isoGO.GetType() == typeof(FacilityDecoration))
            {
                FacilityInstanceData facilityInstance = Singleton<GameDataManager>.Instance.userData.listFacilityInstance.First();
                (isoGO as FacilityDecoration).facilityInstance = facilityInstance;
            }
            else if (isoGO.GetType() == typeof(TableAndChairs))
            {
                DecorationInstanceData decorationInstance = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(data => data.decoration.type == DecorationData.DecorationType.kTableAndChairs);
                (isoGO as TableAndChairs).decorationInstance = decorationInstance;
            }
        }
    }

    /// <summary>
    /// Moves an object without recording an edit or contacting the server: it frees the old
    /// footprint and stamps the new one at the main object's position.
    /// </summary>
    public void TutorialDropIsoGameObject(IsoGameObject isoGameObject)
    {
        if (!this.decorationList.Contains(isoGameObject))
        {
            this.decorationList.Add(isoGameObject);
        }

        FreeGridMap(isoGameObject);
        UpdateGridMap(isoGameObject, isoGameObject.mainObjPosX, isoGameObject.mainObjPosY);
    }
    #endregion

    #region Not Tutorial

    /// <summary>
    /// One pending change per object, serialised by EditEndToServer as id, x, y, rotation,
    /// in_inventory and type.
    /// </summary>
    private class IsoGameObjectTempEdit
    {
        public int instanceId;
        public int posX;
        public int posY;
        public int rotation;

        public bool isInventory;

        public string type;

        public IsoGameObjectTempEdit(int _instanceId, int _posX, int _posY, int _rotation, bool _isInventory, string _type)
        {
            this.instanceId = _instanceId;
            this.posX = _posX;
            this.posY = _posY;
            this.rotation = _rotation;
            this.isInventory = _isInventory;
            this.type = _type;
        }
    }

    /// <summary>
    /// Moves a placed object into inventory. It reuses the pending edit for the same id and type,
    /// or creates one. A new wall edit starts at the wall's first cell: Right gives (maxX - 1, 0)
    /// and Left gives (0, maxY - 1), so maxY 6 yields (0, 5); floor decorations use (0, 0). The
    /// instance data is marked as in inventory, the footprint freed, and the object removed and
    /// destroyed.
    /// </summary>
    public void Store(IsoGameObject isoGameObject)
    {
        IsoGameObjectTempEdit edit = this._listTempEdit.Find(t => t.instanceId == isoGameObject.instanceId && t.type == GetTypeString(isoGameObject));

        if (edit == null)
        {

            if (isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                WallDecoration wall = (isoGameObject as WallDecoration);
                int posX = wall.currentDirection == WallDecorationDirection.Right ? maxX - 1 : 0;
                int posY = wall.currentDirection == WallDecorationDirection.Left ? maxY - 1 : 0;
                edit = new IsoGameObjectTempEdit(wall.instanceId, posX, posY, (int)wall.currentDirection, true, GetTypeString(wall));
            }
            else
            {
                Decoration decoration = isoGameObject as Decoration;
                edit = new IsoGameObjectTempEdit(decoration.instanceId, 0, 0, (int)decoration.currentDirection, true, GetTypeString(decoration));
            }
            this._listTempEdit.Add(edit);
        }
        else
        {
            // An existing edit keeps its last recorded position and rotation; only the inventory
            // flag flips.
            edit.isInventory = true;
        }

        // The exact FacilityDecoration check comes first so facilities update facilityInstance
        // rather than decorationInstance.
        if (isoGameObject.GetType() == typeof(FacilityDecoration))
        {
            FacilityDecoration facility = isoGameObject as FacilityDecoration;
            facility.facilityInstance.isInventory = true;
            facility.facilityInstance.x = 0;
            facility.facilityInstance.y = 0;
            FreeGridMap(facility);

        }
        else if (isoGameObject.GetType() == typeof(Decoration) || isoGameObject.GetType().IsSubclassOf(typeof(Decoration)))
        {
            Decoration decoration = isoGameObject as Decoration;
            decoration.decorationInstance.isInventory = true;
            decoration.decorationInstance.x = 0;
            decoration.decorationInstance.y = 0;
            FreeGridMap(decoration);
        }
        else if (isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration)))
        {
            WallDecoration wallDecoration = isoGameObject as WallDecoration;
            int posX = wallDecoration.currentDirection == WallDecorationDirection.Right ? maxX - 1 : 0;
            int posY = wallDecoration.currentDirection == WallDecorationDirection.Left ? maxY - 1 : 0;
            wallDecoration.decorationInstance.isInventory = true;
            wallDecoration.decorationInstance.x = posX;
            wallDecoration.decorationInstance.y = posY;
            FreeWallMap(wallDecoration);
        }


        if (this.decorationList.Contains(isoGameObject))
        {
            this.decorationList.Remove(isoGameObject);
        }
        // The footprint was freed above while the object still existed, because freeing reads the
        // object's coordinates.
        Destroy(isoGameObject.gameObject);
    }

    /// <summary>
    /// Commits a drop. An object with instanceId other than -1 has its pending edit updated or
    /// created and is restamped at its main object position. Its old footprint is freed first
    /// unless it just came from inventory, since such an object has no footprint stamped. An object
    /// with instanceId -1 is queued and a purchase request is sent; its map update waits for
    /// UpdateGridMap(BaseData). The end-edit button is then re-evaluated.
    /// </summary>
    public void DropIsoGameObject(IsoGameObject isoGameObject)
    {
        if (isoGameObject.instanceId != -1)
        {
            IsoGameObjectTempEdit edit = this._listTempEdit.Find(t => t.instanceId == isoGameObject.instanceId && t.type == GetTypeString(isoGameObject));

            if (edit != null)
            {
                edit.posX = isoGameObject.mainObjPosX;
                edit.posY = isoGameObject.mainObjPosY;

                if (isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration)))
                {
                    edit.rotation = (int)(isoGameObject as WallDecoration).currentDirection;
                }
                else
                {
                    edit.rotation = (int)(isoGameObject as Decoration).currentDirection;
                }
                edit.isInventory = false;
            }
            else
            {
                if (isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration)))
                {
                    WallDecoration decoration = isoGameObject as WallDecoration;
                    edit = new IsoGameObjectTempEdit(decoration.instanceId, decoration.mainObjPosX, decoration.mainObjPosY, (int)decoration.currentDirection, false, GetTypeString(decoration));
                }
                else
                {
                    Decoration decoration = isoGameObject as Decoration;
                    edit = new IsoGameObjectTempEdit(decoration.instanceId, decoration.mainObjPosX, decoration.mainObjPosY, (int)decoration.currentDirection, false, GetTypeString(decoration));
                }
                this._listTempEdit.Add(edit);
            }

            if (!this.decorationList.Contains(isoGameObject))
            {
                this.decorationList.Add(isoGameObject);
            }

            if (isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                WallDecoration decoration = isoGameObject as WallDecoration;
                if (decoration.getFromInventory == false)
                {
                    FreeWallMap(isoGameObject);
                }
                UpdateWallMap(isoGameObject, isoGameObject.mainObjPosX, isoGameObject.mainObjPosY);
                decoration.getFromInventory = false;
            }
            else
            {
                Decoration decoration = isoGameObject as Decoration;
                if (decoration.getFromInventory == false)
                {
                    FreeGridMap(isoGameObject);
                }
                UpdateGridMap(isoGameObject, isoGameObject.mainObjPosX, isoGameObject.mainObjPosY);
                decoration.getFromInventory = false;
            }
        }
        else
        {
            // Queued before the request so the response handler can dequeue it in purchase order.
            this._queneIsoGameObj.Enqueue(isoGameObject);

            if (isoGameObject.GetType() == typeof(FacilityDecoration))
            {
                FacilityDecoration facility = isoGameObject as FacilityDecoration;
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("facility_id", facility.id.ToString());
                data.Add("x", facility.mainObjPosX.ToString());
                data.Add("y", facility.mainObjPosY.ToString());
                data.Add("rotation", ((int)facility.currentDirection).ToString());
                data.Add("in_inventory", "0");
                Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/buy", data, mainScene);
            }
            else if (isoGameObject.GetType() == typeof(Decoration) || isoGameObject.GetType().IsSubclassOf(typeof(Decoration))
                || isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration))
                )
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                data.Add("decoration_id", isoGameObject.id.ToString());
                data.Add("x", isoGameObject.mainObjPosX.ToString());
                data.Add("y", isoGameObject.mainObjPosY.ToString());

                if (isoGameObject.GetType() == typeof(WallDecoration) || isoGameObject.GetType().IsSubclassOf(typeof(WallDecoration)))
                {
                    data.Add("rotation", ((int)(isoGameObject as WallDecoration).currentDirection).ToString());
                }
                else
                {
                    data.Add("rotation", ((int)(isoGameObject as Decoration).currentDirection).ToString());
                }

                // Tables are bought as if in inventory; UpdateGridMap(BaseData) then clears that
                // flag and adds an edit with in_inventory 0, so the batch edit places them.
                if (isoGameObject.GetType() == typeof(TableAndChairs))
                {
                    data.Add("in_inventory", "1");
                }
                else
                {
                    data.Add("in_inventory", "0");
                }


                Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/decoration/buy", data, mainScene);
            }
        }

        canEndEditMode = CheckAvaiableWalkPosition();
    }

    /// <summary>
    /// Returns false as soon as any table lacks a serve node or a sit node, or the supplier lacks a
    /// staff walk node; otherwise, including an empty room, it returns true.
    /// </summary>
    public bool CheckAvaiableWalkPosition()
    {
        foreach (IsoGameObject isoGO in this.decorationList)
        {
            if (isoGO.GetType() == typeof(TableAndChairs))
            {
                TableAndChairs tableAndChair = (TableAndChairs)isoGO;
                if (tableAndChair.GetAvailableServeNode() == null || tableAndChair.GetAvailableSitNode(null) == null)
                    return false;
            }
            else if (isoGO.GetType() == typeof(SupplierDecoration))
            {
                SupplierDecoration _supplier = (SupplierDecoration)isoGO;
                if (_supplier.GetAvailableStaffWalkNode() == null)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A* search on a fresh copy of the grid, built with the Node copy constructor, so cost and
    /// parent writes never touch gridMap. Only walkable neighbours are expanded, and the result is
    /// true as soon as the target is popped; start equal to target returns true at once. The start
    /// node's own walkable flag is not checked.
    /// </summary>
    public bool CheckCanWalk(Node startNode, Node targetNode)
    {
        bool result = false;

        Node[,] _compareMap = new Node[maxX, maxY];

        for (int x = 0; x < maxX; x++)
        {
            for (int y = 0; y < maxY; y++)
            {
                _compareMap[x, y] = new Node(GetGridMapNode(x, y));
            }
        }

        // Swaps the callers' nodes for their copies, because the closed set and the equality test
        // compare node references.
        startNode = _compareMap[startNode.x, startNode.y];
        targetNode = _compareMap[targetNode.x, targetNode.y];

        // Capacity maxSize is enough because each node enters the open set at most once.
        Heap<Node> openSet = new Heap<Node>(maxSize);
        HashSet<Node> closedSet = new HashSet<Node>();

        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            Node node = openSet.RemoveFirst();
            closedSet.Add(node);

            if (node == targetNode)
            {
                result = true;
                break;
            }

            foreach (Node neighbour in GetNeighboursNode(node, _compareMap))
            {
                if (!neighbour.walkable || closedSet.Contains(neighbour))
                {
                    continue;
                }

                // Neighbours are orthogonal, so each step costs 10 here, while the heuristic below
                // uses the diagonal formula.
                int newCostToNeighbour = node.gCost + GetDistance(node, neighbour);

                if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                {
                    neighbour.gCost = newCostToNeighbour;
                    neighbour.hCost = GetDistance(neighbour, targetNode);
                    neighbour.parent = node;

                    if (!openSet.Contains(neighbour))
                    {
                        openSet.Add(neighbour);
                    }
                    else
                    {
                        openSet.UpdateItem(neighbour);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Diagonal-grid distance with 10 per straight step and 14 per diagonal step; for (0,0) to
    /// (3,1), dstX 3 and dstY 1 give 14 * 1 + 10 * 2 = 34.
    /// </summary>
    public int GetDistance(Node nodeA, Node nodeB)
    {
        int dstX = Mathf.Abs(nodeA.x - nodeB.x);
        int dstY = Mathf.Abs(nodeA.y - nodeB.y);

        if (dstX > dstY)
        {
            return 14 * dstY + 10 * (dstX - dstY);
        }

        return 14 * dstX + 10 * (dstY - dstX);
    }

    /// <summary>
    /// Handles one successful purchase by dequeuing the oldest pending object, so each response
    /// must match the oldest outstanding purchase. The object receives the server's instance data,
    /// joins decorationList and is stamped into the matching map. A TableAndChairs also gets an
    /// edit that places it out of inventory, and the end-edit button is re-evaluated.
    /// </summary>
    public void UpdateGridMap(BaseData data)
    {
        IsoGameObject isoGO = this._queneIsoGameObj.Dequeue();

        if (data.GetType() == typeof(FacilityInstanceData))
        {
            FacilityDecoration decoration = (FacilityDecoration)isoGO;
            FacilityInstanceData instance = (FacilityInstanceData)data;
            
            decoration.facilityInstance = instance;

            if (!this.decorationList.Contains((IsoGameObject)decoration))
            {
                this.decorationList.Add(decoration);
            }

            UpdateGridMap((IsoGameObject)decoration, decoration.mainObjPosX, decoration.mainObjPosY);
        }
        else if (data.GetType() == typeof(DecorationInstanceData))
        {
            DecorationInstanceData instance = (DecorationInstanceData)data;
            if (isoGO.GetType() == typeof(WallDecoration) || isoGO.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                WallDecoration decoration = (WallDecoration)isoGO;
                decoration.decorationInstance = instance;

                if (!this.decorationList.Contains((IsoGameObject)decoration))
                {
                    this.decorationList.Add(decoration);
                }
                UpdateWallMap(decoration, decoration.mainObjPosX, decoration.mainObjPosY);
            }
            else
            {
                Decoration decoration = (Decoration)isoGO;
                decoration.decorationInstance = instance;
                if (!this.decorationList.Contains((IsoGameObject)decoration))
                {
                    this.decorationList.Add(decoration);
                }

                // Pairs with the in_inventory "1" sent at purchase: the table is marked placed
                // locally and through the next batch edit.
                if (isoGO.GetType() == typeof(TableAndChairs))
                {
                    instance.isInventory = false;
                    IsoGameObjectTempEdit edit = new IsoGameObjectTempEdit(decoration.instanceId, decoration.mainObjPosX, decoration.mainObjPosY, (int)decoration.currentDirection, false, GetTypeString(decoration));
                    this._listTempEdit.Add(edit);
                }

                UpdateGridMap(decoration, decoration.mainObjPosX, decoration.mainObjPosY);
            }
        }

        canEndEditMode = CheckAvaiableWalkPosition();
    }

    /// <summary>
    /// Sends every pending edit as one JSON array; an entry looks like
    /// {"id":12,"x":3,"y":4,"rotation":1,"in_inventory":0,"type":"decoration"}. Does nothing when
    /// no edits are pending.
    /// </summary>
    public void EditEndToServer()
    {
        if(this._listTempEdit.Count > 0)
        {
            SimpleJSON.JSONArray array = SimpleJSON.JSONNode.Parse("[]").AsArray;
            
            foreach(IsoGameObjectTempEdit edit in this._listTempEdit)
            {
                SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse("{}");
                node["id"].AsInt = edit.instanceId;
                node["x"].AsInt = edit.posX;
                node["y"].AsInt = edit.posY;
                node["rotation"].AsInt = edit.rotation;
                node["in_inventory"].AsInt = edit.isInventory ? 1 : 0;
                node["type"] = edit.type;
                array.Add(node);
            }
            // The list is emptied before the request is sent, regardless of how the server
            // responds.
            this._listTempEdit.Clear();
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("json_data", array.ToString());
            Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/user/batch-edit", data, mainScene);
        }
    }

    #endregion
}
