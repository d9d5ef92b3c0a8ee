/*
 * Drives an NPC on the isometric grid. It loads separate head and body Spine skeletons by numeric
 * id, finds a route with an A* search over a per-search set of grid nodes, and walks that route
 * cell by cell in a coroutine. Walking, facing and the current AnimationStatus feed
 * ChangeAnimation, which Update runs at most once per frame after ChangeDirection raises
 * needChangeAnimation. Update also recomputes the sorting order from the rounded position every
 * frame. Subclasses react to arrival through NextMove and can show an emoji bubble through
 * DoEmoji, which reports to the shared UnitController.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity.Modules;
using Spine;
using UnityEngine.Rendering;

public class Unit : IsoGameObject
{
    /// <summary>
    /// Waypoints of the current walk in travel order, from the first cell after the start up to the
    /// target; pathIndex is the one being approached.
    /// </summary>
    protected Waypoint[] pathArray;
    protected int pathIndex;
    private string bodyPath = "Spine/Body/";
    private string headPath = "Spine/Head/";
    private string back = "(BACK)";
    private string standLeft = "stand_Left";
    private string eatLeft = "eat_Left";
    private string walkLeft = "walk_Left";
    private string sitLeft = "sit_Left";
    private string serveLeft = "deliver2_Left";
    private string happyLeft = "happy_Left";
    /// <summary>
    /// Facing read by ChangeAnimation; it is written only through ChangeDirection, so the animation
    /// refresh flag is always raised along with it.
    /// </summary>
    protected DecorationDirection direction;
    protected AnimationStatus aStatus;
    protected bool needChangeAnimation;
    protected SkeletonAnimation saHead, saBody;
    protected SkeletonPartsRenderer sprHand;
    protected SortingGroup sortingGroup;
    protected CollectItem collectItem;
    /// <summary>
    /// World units moved per fixed-update step while walking, so a one-cell hop of length 1 takes 1
    /// / 0.05 = 20 steps.
    /// </summary>
    private float speed = 0.05f;
    protected UnitController unitController;
    protected EmojiItem emojiItem;
    /// <summary>
    /// Caps how many emojis this unit may start; emojiCount is never lowered in this class, so with
    /// the default of 1 a unit starts one emoji unless a subclass resets the count.
    /// </summary>
    protected int maxEmojiCount = 1;
    protected int emojiCount;

    /// <summary>
    /// Finds the prefab's children by path. The prefab must have Body, Body/Head and a Body/1 child
    /// carrying a SkeletonPartsRenderer, or GetComponent is called on null and throws.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        saHead = transform.Find("Body/Head").GetComponent<SkeletonAnimation>();
        saBody = transform.Find("Body").GetComponent<SkeletonAnimation>();
        sprHand = transform.Find("Body/1").GetComponent<SkeletonPartsRenderer>();
        sortingGroup = GetComponent<SortingGroup>();
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        // The rebuild is deferred to here, so several ChangeDirection calls in one frame produce a
        // single ChangeAnimation.
        if (needChangeAnimation)
        {
            needChangeAnimation = false;
            ChangeAnimation();
        }
        // Sorting follows the live rounded position, so a walking unit re-sorts as it crosses
        // cells and not only when it snaps.
        SetSortingOrder(Mathf.RoundToInt(mainIsoObj.position.x), Mathf.RoundToInt(mainIsoObj.position.y));
    }

    /// <summary>
    /// The emoji is parented under the scene's emoji container rather than under this unit, so it
    /// must be destroyed here or it would outlive the unit; the collect item is released the same
    /// way.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }

        if (emojiItem != null)
        {
            Destroy(emojiItem.gameObject);
            emojiItem = null;
        }
    }

    /// <summary>
    /// Must run after Awake, because it writes to the skeletons found there. Ids are zero-padded to
    /// three digits, so head 7 loads NPCHead007_SkeletonData from the spinedata bundle, and
    /// Initialize(true) rebuilds each skeleton with the new data. The unit starts Idle, and its
    /// sorting order is set from the spawn cell at once instead of waiting for Update.
    /// </summary>
    public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController)
    {
        Init(_x, _y);
        aStatus = AnimationStatus.Idle;
        saHead.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "NPCHead" + _headId.ToString("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
        saHead.Initialize(true);
        saBody.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "NPCBody" + _bodyId.ToString("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
        saBody.Initialize(true);
        unitController = _unitController;
        SetSortingOrder(_x, _y);
    }

    /// <summary>
    /// A higher x + y gives a lower order, so cells further along the grid draw behind nearer ones.
    /// For example, with maxSize 100 and a spacing of 10, cell (3,4) gives 1000 - 70 = 930 and cell
    /// (5,5) gives 900. Sitting or eating units are pinned to order 1 whatever their cell.
    /// </summary>
    protected override void SetSortingOrder(int newX, int newY)
    {
        int unitValue = newX + newY;
        int order = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING;
        if (aStatus == AnimationStatus.Sit || aStatus == AnimationStatus.Eat)
            sortingGroup.sortingOrder = 1;
        else
            sortingGroup.sortingOrder = order;
    }

    /// <summary>
    /// Restarts the walk from scratch. The running FollowPathWalk is stopped, the unit is snapped
    /// to its rounded cell so the search starts from a real grid node, and pathIndex is reset.
    /// StopCoroutine with a string stops only coroutines started by name, which is why
    /// StartCoroutine below also uses the string form.
    /// </summary>
    public void StartWalk(Node targetNode)
    {
        StopCoroutine("FollowPathWalk");
        SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));
        Node startNode = mapController.gridMap[posX, posY];
        Waypoint[] _waypoints = PathFinding(startNode, targetNode);
        // The status is set here, but the walk animation appears only when FollowPathWalk calls
        // ChangeDirection; an empty path skips that call, so the unit keeps its old animation.
        aStatus = AnimationStatus.Walk;
        pathArray = _waypoints;
        pathIndex = 0;
        StartCoroutine("FollowPathWalk");
    }

    /// <summary>
    /// A* search from startNode to targetNode. If no route over walkable cells reaches the target,
    /// a second search runs without the walkability check, so a route can still come back that
    /// crosses blocked cells. When start and target are the same cell, the result is an empty
    /// array.
    /// </summary>
    Waypoint[] PathFinding(Node startNode, Node targetNode)
    {
        // Each cell gets a new Node built from the controller's node, so the gCost, hCost and
        // parent written during the search land on these nodes and not on the controller's grid.
        Node[,] NewGridMap = new Node[mapController.maxX, mapController.maxY];
        for (int x = 0; x < mapController.maxX; x++)
        {
            for (int y = 0; y < mapController.maxY; y++)
            {
                NewGridMap[x,y] = new Node(mapController.GetGridMapNode(x, y));
            }
        }


        bool pathSuccess = false;
        // Start and target are swapped for their NewGridMap counterparts, because every neighbour
        // the search visits comes from NewGridMap and the arrival test compares currentNode with
        // targetNode.
        startNode = NewGridMap[startNode.x, startNode.y];
        targetNode = NewGridMap[targetNode.x, targetNode.y];
        Waypoint[] retval = new Waypoint[0];

        Heap<Node> openSet = new Heap<Node>(mapController.maxSize);
        HashSet<Node> closedSet = new HashSet<Node>();
        openSet.Add(startNode);



        while (openSet.Count > 0)
        {
            // Takes the heap's first node and closes it; reaching the target ends the search with
            // the parent chain already in place for RetracePath.
            Node currentNode = openSet.RemoveFirst();
            closedSet.Add(currentNode);

            if (currentNode == targetNode)
            {
                pathSuccess = true;
                break;
            }

            foreach (Node neighbour in mapController.GetNeighboursNode(currentNode, NewGridMap))
            {
                if (!neighbour.walkable || closedSet.Contains(neighbour))
                {
                    continue;
                }

                // Cost of reaching the neighbour through currentNode. The neighbour is updated
                // when this beats its recorded gCost, or when it is not yet open, in which case
                // its old gCost is overwritten.
                int newMovementCostToNeighbour = currentNode.gCost + mapController.GetDistance(currentNode, neighbour);
                if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                {
                    neighbour.gCost = newMovementCostToNeighbour;
                    neighbour.hCost = mapController.GetDistance(neighbour, targetNode);
                    neighbour.parent = currentNode;

                    // A node that is already open is repositioned in the heap after its cost
                    // drops, instead of being added a second time.
                    if (!openSet.Contains(neighbour))
                        openSet.Add(neighbour);
                    else
                        openSet.UpdateItem(neighbour);
                }
            }
        }
        if (pathSuccess)
        {
            retval = RetracePath(startNode, targetNode);
        }
        else
        {
            // Fallback pass: the same search with fresh open and closed sets, but walkable is not
            // checked, so blocked cells can become part of the route.
            openSet = new Heap<Node>(mapController.maxSize);
            closedSet = new HashSet<Node>();
            openSet.Add(startNode);



            while (openSet.Count > 0)
            {
                Node currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);

                if (currentNode == targetNode)
                {
                    pathSuccess = true;
                    break;
                }

                foreach (Node neighbour in mapController.GetNeighboursNode(currentNode, NewGridMap))
                {
                    if (closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    int newMovementCostToNeighbour = currentNode.gCost + mapController.GetDistance(currentNode, neighbour);
                    if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newMovementCostToNeighbour;
                        neighbour.hCost = mapController.GetDistance(neighbour, targetNode);
                        neighbour.parent = currentNode;

                        if (!openSet.Contains(neighbour))
                            openSet.Add(neighbour);
                        else
                            openSet.UpdateItem(neighbour);
                    }
                }
            }
            // The path is retraced whether or not this pass reached the target.
            retval = RetracePath(startNode, targetNode);
        }

        return retval;
    }
    /// <summary>
    /// Follows parent links back from the end node to the start, collecting every node except the
    /// start itself. The list therefore runs target-first; SimplifyPath turns it into waypoints,
    /// and the reversal puts the first step first.
    /// </summary>
    Waypoint[] RetracePath(Node startNode, Node endNode)
    {
        List<Node> path = new List<Node>();
        Node currentNode = endNode;

        while (currentNode != startNode)
        {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }

        Waypoint[] waypoints = SimplifyPath(path);
        System.Array.Reverse(waypoints);
        return waypoints;
    }

    /// <summary>
    /// Turns every path node into a waypoint, dropping none, and stores the direction of the move
    /// into that node. Because the list is target-first, path[i+1] is the cell walked from, and the
    /// last entry (the first step) takes its direction from the unit's current position. For start
    /// (2,2) and path [(3,3),(3,2)], (3,3) gets the move from (3,2), with dx 0 and dy 1, so
    /// LeftTop; (3,2) gets the move from (2,2), with dx 1, so RightTop.
    /// </summary>
    Waypoint[] SimplifyPath(List<Node> path)
    {
        List<Waypoint> waypoints = new List<Waypoint>();
        for (int i = 0; i < path.Count; i ++)
        {
            int next = i + 1;
            if(next < path.Count)
            {
                waypoints.Add(new Waypoint(new Vector3(path[i].x, path[i].y, 0), GetDirection(new Vector3(path[next].x, path[next].y, 0), new Vector3(path[i].x, path[i].y, 0))));
            }
            else
            {
                waypoints.Add(new Waypoint(new Vector3(path[i].x, path[i].y, 0), GetDirection(mainIsoObj.position, new Vector3(path[i].x, path[i].y, 0))));
            }
        }
        return waypoints.ToArray();
    }

    /// <summary>
    /// Coroutine that moves mainIsoObj toward each waypoint by speed per fixed step.
    /// Vector3.MoveTowards lands exactly on the target once it is within speed, which lets the
    /// exact equality test below detect arrival. The facing is set for the first waypoint, and
    /// after that only when a later waypoint's direction differs.
    /// </summary>
    protected IEnumerator FollowPathWalk()
    {
        // An empty path, as when start equals target, ends the walk at once and still hands
        // control to NextMove.
        if (pathArray.Length <= 0)
        {
            Debug.Log("pathArray.Length >>>" + pathArray.Length);
            NextMove();
            yield break;
        }

        Waypoint currentWaypoint = pathArray[0];
        ChangeDirection(currentWaypoint.direction);

        while (true)
        {
            if (mainIsoObj.position == currentWaypoint.pos)
            {
                pathIndex++;
                if (pathIndex >= pathArray.Length)
                {
                    // Snaps to whole cell coordinates before NextMove, so the next walk or action
                    // starts from a grid node.
                    SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));
                    NextMove();
                    break;
                }
                // After advancing, the same loop pass already moves toward the new waypoint, so no
                // step is lost at a corner.
                currentWaypoint = pathArray[pathIndex];
                if(direction != currentWaypoint.direction)
                {
                    ChangeDirection(currentWaypoint.direction);
                }
            }
            mainIsoObj.position = Vector3.MoveTowards(mainIsoObj.position, currentWaypoint.pos, speed);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Hook called when a walk ends, including the empty-path case; it does nothing here, and
    /// subclasses decide the next action.
    /// </summary>
    public virtual void NextMove()
    {
        
    }

    protected void ChangeDirection(DecorationDirection _direction)
    {
        direction = _direction;
        needChangeAnimation = true;
    }

    /// <summary>
    /// Maps the step from currentPos to targetPos onto one of four facings, checking x before y.
    /// Any positive x change gives RightTop and any negative x change gives LeftBottom; then
    /// positive y gives LeftTop, and everything else, including negative y and no movement, gives
    /// RightBottom. A diagonal step of (+1,-1) is therefore RightTop.
    /// </summary>
    protected DecorationDirection GetDirection(Vector3 currentPos, Vector3 targetPos)
    {
        Vector2 pos = new Vector2(targetPos.x - currentPos.x, targetPos.y - currentPos.y);

        if (pos.x > 0)
        {
            return DecorationDirection.RightTop;
        }
        else if (pos.x < 0)
        {
            return DecorationDirection.LeftBottom;
        }
        else if (pos.y > 0)
        {
            return DecorationDirection.LeftTop;
        }
        else
        {
            return DecorationDirection.RightBottom;
        }
    }

    /// <summary>
    /// Picks clips from facing and status. For each of the four facings, the head plays the sit
    /// clip, with the (BACK) variant for top facings, and the hand renderer is sorted at 4 behind
    /// or 5 in front. The body plays the status's left clip, plus (BACK) for top facings; right
    /// facings reuse that clip and mirror the whole transform with an x scale of -1, so Walk facing
    /// RightTop plays walk_Left(BACK) at scale (-1,1,1). A status with no case here leaves the body
    /// clip and scale unchanged.
    /// </summary>
    public void ChangeAnimation()
    {
        if (direction == DecorationDirection.LeftTop || direction == DecorationDirection.RightTop)
        {
            saHead.AnimationName = sitLeft + back;
            sprHand.MeshRenderer.sortingOrder = 4;
        }
        else if (direction == DecorationDirection.LeftBottom || direction == DecorationDirection.RightBottom)
        {
            saHead.AnimationName = sitLeft;

            sprHand.MeshRenderer.sortingOrder = 5;
        }

        switch (aStatus)
        {
            case AnimationStatus.Idle:
                if (direction == DecorationDirection.LeftTop)
                {
                    saBody.AnimationName = standLeft + back;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    saBody.AnimationName = standLeft;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    saBody.AnimationName = standLeft;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    saBody.AnimationName = standLeft + back;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                break;
            case AnimationStatus.Walk:
                if (direction == DecorationDirection.LeftTop)
                {
                    saBody.AnimationName = walkLeft + back;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    saBody.AnimationName = walkLeft;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    saBody.AnimationName = walkLeft;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    saBody.AnimationName = walkLeft + back;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                break;
            case AnimationStatus.Eat:
                if (direction == DecorationDirection.LeftTop)
                {
                    saBody.AnimationName = eatLeft + back;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    saBody.AnimationName = eatLeft;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    saBody.AnimationName = eatLeft;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    saBody.AnimationName = eatLeft + back;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                break;
            case AnimationStatus.Sit:
                if (direction == DecorationDirection.LeftTop)
                {
                    saBody.AnimationName = sitLeft + back;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    saBody.AnimationName = sitLeft;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    saBody.AnimationName = sitLeft;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    saBody.AnimationName = sitLeft + back;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                break;
            case AnimationStatus.Serve:
                if (direction == DecorationDirection.LeftTop)
                {
                    saBody.AnimationName = serveLeft + back;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    saBody.AnimationName = serveLeft;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    saBody.AnimationName = serveLeft;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    saBody.AnimationName = serveLeft + back;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                break;

            case AnimationStatus.Happy:
                if (direction == DecorationDirection.LeftTop)
                {
                    saBody.AnimationName = happyLeft + back;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.LeftBottom)
                {
                    saBody.AnimationName = happyLeft;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if (direction == DecorationDirection.RightBottom)
                {
                    saBody.AnimationName = happyLeft;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction == DecorationDirection.RightTop)
                {
                    saBody.AnimationName = happyLeft + back;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                break;
        }
    }
    /// <summary>
    /// Starts an emoji only when the unit carries no collect item, has no emoji showing, is under
    /// its emoji cap and the controller allows it. The type is drawn at random from EmojiType, and
    /// its prefab is looked up by the name EmojiItem_ followed by the type name.
    /// </summary>
    protected void DoEmoji()
    {
        if (collectItem == null && emojiItem == null && emojiCount < maxEmojiCount && unitController.CanDoEmoji())
        {
            EmojiType eType = (EmojiType)Random.Range(0, System.Enum.GetNames(typeof(EmojiType)).Length - 1);
            emojiItem = Instantiate((GameObject)Singleton<AssetManager>.Instance.GetObjectByName("EmojiItem_" + eType.ToString())).GetComponent<EmojiItem>();
            // With worldPositionStays false, the item keeps its local values under the shared
            // container; it is then given mainIsoObj's transform and an offset of 45 on y.
            emojiItem.transform.SetParent(mapController.mainScene.emojiItemContainer, false);
            emojiItem.deltaPosition = new Vector3(0, 45, 0);
            emojiItem.parentTransform = mainIsoObj.transform;
            emojiItem.callback = EndEmoji;
            // The unit's own count and the controller's tally rise together; EndEmoji later
            // reports the end of the emoji to the controller.
            emojiCount++;
            unitController.AddEmoji();
        }
    }

    /// <summary>
    /// Callback that the emoji item invokes; it passes the end of the emoji on to
    /// UnitController.EndEmoji.
    /// </summary>
    void EndEmoji(EmojiItem emojiItem)
    {
        unitController.EndEmoji();
    }
}
