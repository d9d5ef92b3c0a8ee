/*
 * Drives a walking pet on the isometric grid with Spine animations. ResetWalkableNode collects the
 * tiles reachable from the pet's tile. StartWalk runs an A* search on a copied grid toward a
 * random one of them, turns the route into waypoints and starts the FollowPathWalk coroutine,
 * which moves the pet a fixed step per physics tick and picks a new target on arrival.
 * SetAnimation and ChangeDirection only record the wanted state and raise needChangeAnimation, and
 * Update applies it once per frame through UpdateAnimation. OnClick plays a random reaction that
 * holds the pet still until CompleteEvent sends it back to walking or idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;

public class Pet : IsoGameObject {

	public enum PetAnimationStatus {
		Idle = 0,
		Walk = 1,
		OnGround = 2,
		Reaction1 = 3,
		Reaction2 = 4
	}

	const string idleAnimationString = "normal";
	const string walkAnimationString = "walkSlow";
	const string onGroundAnimationString = "onGround";
	const string reaction1AnimationString = "reaction1";
	const string reaction2AnimationString = "reaction2";
	/// <summary>
	/// Suffix appended to a base clip name for back-facing clips, so the idle clip seen from behind
	/// is "normal(back)".
	/// </summary>
	const string backAnimationString = "(back)";

    /// <summary>
    /// Pool that OnClick draws from at random; the int overload of Random.Range over its Count
    /// picks index 0 or 1.
    /// </summary>
    private List<PetAnimationStatus> listRandomClickAnimation = new List<PetAnimationStatus>{PetAnimationStatus.Reaction1, PetAnimationStatus.Reaction2};
    /// <summary>
    /// Tiles the pet can reach from its current tile, filled by ResetWalkableNode. StartWalk picks
    /// its target from here, so it needs at least one entry, and more than one entry is what makes
    /// the pet walk rather than idle.
    /// </summary>
    public List<Node> listWalkableNode = new List<Node>();

	/// <summary>
	/// Route for the running FollowPathWalk, ordered from the first step after the start tile to
	/// the target; pathIndex is the waypoint currently being approached.
	/// </summary>
	private Waypoint[] pathArray;
	private int pathIndex;

	private DecorationDirection direction;

    private SkeletonAnimation skeletonAnimation;
    private Spine.AnimationState animationState;

	private CollectItem collectItem;
    private SortingGroup sortingGroup;
    private IsoTools.Physics.IsoBoxCollider isoBoxCollider;

	private PetAnimationStatus animationStatus;
	/// <summary>
	/// Set whenever status or direction changes; Update clears it and rebuilds the Spine track, so
	/// several changes in one frame cost a single UpdateAnimation.
	/// </summary>
	private bool needChangeAnimation;
    /// <summary>
    /// True while a click or on-ground animation owns the pet: FollowPathWalk stops moving it and
    /// SetAnimation(Walk) is ignored until CompleteEvent clears it.
    /// </summary>
    private bool playClickAnimation;
    /// <summary>
    /// World units moved per WaitForFixedUpdate step, so a tile of length 1 takes 40 steps.
    /// </summary>
    private float speed = 0.025f;

    protected override void Awake(){
        base.Awake();
        // Requires a child named "Body" that carries the SkeletonAnimation.
        skeletonAnimation = transform.Find("Body").GetComponent<SkeletonAnimation>();
        animationState = skeletonAnimation.AnimationState;
		animationState.Complete += CompleteEvent;
        sortingGroup = GetComponent<SortingGroup>();
        isoBoxCollider = GetComponent<IsoTools.Physics.IsoBoxCollider>();
    }

    public void Init(int _x, int _y, int _petId)
    {
        Init(_x, _y);

        // The asset name is built from the id padded to three digits, so id 7 loads
        // "Pet007_SkeletonData" from the "spinedata" bundle.
        skeletonAnimation.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "Pet" + _petId.ToString("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
        // Initialize(true) rebuilds the skeleton from the new data, so the AnimationState is read
        // again and CompleteEvent is attached to that new state.
        skeletonAnimation.Initialize(true);
        animationState = skeletonAnimation.AnimationState;
        animationState.Complete += CompleteEvent;

		SetSortingOrder(_x, _y);
    }

	protected override void Update() {
		if(needChangeAnimation){
			needChangeAnimation = false;
			UpdateAnimation();
		}

		// Refreshed every frame because the pet moves between tiles while walking.
		SetSortingOrder(mainObjPosX, mainObjPosY);
	}

	void OnDestroy(){

	}

	void EndEvent(Spine.AnimationState state, int trackIndex) {
		Debug.Log("End");

	}

	void CompleteEvent(Spine.AnimationState state, int trackIndex, int loopCount) {
		// Only the non-looping reaction clips end the click state here; when one completes, the
		// pet goes back to walking if it has somewhere to go, otherwise to idle.
		if (skeletonAnimation.AnimationName == reaction2AnimationString || skeletonAnimation.AnimationName == reaction1AnimationString) {
            playClickAnimation = false;
			if(listWalkableNode.Count > 1){
				SetAnimation(PetAnimationStatus.Walk);
			}else{
				SetAnimation(PetAnimationStatus.Idle);
			}

        } 
	}
		
	void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		Debug.Log("HandleEvent");
	}

    public void ResetWalkableNode(){
		listWalkableNode.Clear();
        // Reachability is tested from the pet's current tile against every tile of the grid, so
        // each call scans maxX * maxY nodes.
        Node tmp = mapController.gridMap[posX, posY];
        for (int i = 0; i < mapController.maxX; i++){
            for (int j = 0; j < mapController.maxY; j++){
				if(mapController.CheckCanWalk(tmp, mapController.gridMap[i, j])){
					listWalkableNode.Add(mapController.gridMap[i, j]);
				}
            }
        }

        // With one or no reachable tile the pet stays idle instead of starting a walk.
        if(listWalkableNode.Count > 1){
            SetAnimation(PetAnimationStatus.Walk);
        }else{
            SetAnimation(PetAnimationStatus.Idle);
        }
    }

    /// <summary>
    /// Sorting order falls as x + y grows: with a spacing of 10 and maxSize 100, tile (3, 4) gets
    /// 1000 - 70 = 930, so tiles with a larger x + y draw behind those with a smaller one.
    /// </summary>
    protected override void SetSortingOrder(int newX, int newY){
        int unitValue = newX + newY;
        int orderValue = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING;

		sortingGroup.sortingOrder = orderValue;
    }

	/// <summary>
	/// Records the new status and flags a redraw; the per-status branches only adjust walking state
	/// first.
	/// </summary>
	public void SetAnimation (PetAnimationStatus status) {
		switch(status){
			case PetAnimationStatus.Idle:
                if (listWalkableNode.Count > 1){
                    // Leaving walk mode stops the path coroutine and cancels any click state; with
                    // one or fewer reachable tiles no walk was started, so this is skipped.
                    StopCoroutine("FollowPathWalk");
                    playClickAnimation = false;
                }
			break;
			case PetAnimationStatus.Walk:
                
                // A walk request during a click animation returns before status or the redraw flag
                // change, so the reaction clip keeps playing.
                if (playClickAnimation){
                    return;
                }
                StartWalk();
			break;
			case PetAnimationStatus.OnGround:
			case PetAnimationStatus.Reaction1:
			case PetAnimationStatus.Reaction2:
                // Blocks walking until CompleteEvent sees a reaction clip finish.
                playClickAnimation = true;
			break;
		}
        needChangeAnimation = true;
        animationStatus = status;
	}

    public void StartWalk()
    {
        // Stopping first keeps two FollowPathWalk coroutines from moving the pet at once; the
        // position is then snapped to whole tile coordinates before the search starts from
        // gridMap[posX, posY].
        StopCoroutine("FollowPathWalk");
        SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));
        // The target may be the current tile; the route is then empty and FollowPathWalk calls
        // StartWalk again at once.
        Waypoint[] path = PathFinding(mapController.gridMap[posX, posY], listWalkableNode[UnityEngine.Random.Range(0, listWalkableNode.Count)]);
        animationStatus = PetAnimationStatus.Walk;
        pathArray = path;
        pathIndex = 0;
        StartCoroutine("FollowPathWalk");
    }

	/// <summary>
	/// A* search: nodes leave a heap into the closed set, and each walkable neighbour gets gCost as
	/// parent gCost plus step distance and hCost as the distance to the target. It works on fresh
	/// Node copies, so the costs and parent links it writes stay off the shared grid. Returns an
	/// empty array when the target is never reached.
	/// </summary>
	private Waypoint[] PathFinding(Node startNode, Node targetNode){
        // this is grid of only current map, changing this because i dont want to change gridMap's parent
        Node[,] tempGridMap = new Node[mapController.maxX, mapController.maxY];
        for (int i = 0; i < mapController.maxX; i++){
            for (int j = 0; j < mapController.maxY; j++){
                tempGridMap[i, j] = new Node(mapController.GetGridMapNode(i, j));
            }
        }

        bool pathSuccess = false;

        // The caller's nodes come from the shared grid; they are swapped for their copies so that
        // the equality check and the parent links match the nodes the search touches.
        startNode = tempGridMap[startNode.x, startNode.y];
        targetNode = tempGridMap[targetNode.x, targetNode.y];

        Waypoint[] waypoints = new Waypoint[0];

        Heap<Node> openSet = new Heap<Node>(mapController.maxSize);
        HashSet<Node> closedSet = new HashSet<Node>();

        openSet.Add(startNode);

        while(openSet.Count > 0){
            Node currentNode = openSet.RemoveFirst();

            closedSet.Add(currentNode);

            //If current node is the destination
            if(currentNode == targetNode){
                pathSuccess = true;
                break;
            }
            foreach(Node neighbor in mapController.GetNeighboursNode(currentNode, tempGridMap)){
                //Only accessible if it is walkable and not in the closedSet
                if(!neighbor.walkable || closedSet.Contains(neighbor))
                    continue;

                int newCostToNeighbor = currentNode.gCost + mapController.GetDistance(currentNode, neighbor);
                // A neighbour is updated when it is new to the open set or this route to it is
                // cheaper; UpdateItem re-sorts it inside the heap after its cost drops.
                if( newCostToNeighbor < neighbor.gCost || !openSet.Contains(neighbor)){
                    neighbor.gCost = newCostToNeighbor;
                    neighbor.hCost = mapController.GetDistance(neighbor, targetNode);
                    neighbor.parent = currentNode;

                    if(!openSet.Contains(neighbor)){
                        openSet.Add(neighbor);
                    }else{
                        openSet.UpdateItem(neighbor);
                    }
                }
            }
        }
        if (pathSuccess){
            waypoints = RetracePath(startNode, targetNode);
        }
        return waypoints;
    }

    /// <summary>
    /// Walks parent links back from the end node; the start node never enters the list, so the
    /// first waypoint is the first step away from the start.
    /// </summary>
    Waypoint[] RetracePath(Node startNode, Node endNode){
        List<Node> path = new List<Node>();
        Node currentNode = endNode;
        while(currentNode != startNode){
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }
        Waypoint[] waypoints = SimplifyPath(path);
        //wanyPath is reverse path, so we have to reverse again to get a correct path
        Array.Reverse(waypoints);
        return waypoints;
    }

    /// <summary>
    /// Keeps one waypoint per node. The list arrives end-first, so path[i+1] is the node walked
    /// from, and the direction is that of the step into path[i]: for path [(3,1),(2,1)] the first
    /// waypoint faces RightTop because x rises by 1.
    /// </summary>
    Waypoint[] SimplifyPath(List<Node> path){
        List<Waypoint> waypoints = new List<Waypoint>();
        for (int i = 0; i < path.Count; i++){

            // caculate direction around current node and before node
            int nextI = i + 1;
            if(nextI < path.Count){
                waypoints.Add(new Waypoint(new Vector3(path[i].x, path[i].y, 0), GetDirection(new Vector3(path[nextI].x, path[nextI].y, 0), new Vector3(path[i].x, path[i].y, 0))));
            }else{
                // if we are at the end of node, then we just check direction with the current position
                waypoints.Add(new Waypoint(new Vector3(path[i].x, path[i].y, 0), GetDirection(mainIsoObj.position, new Vector3(path[i].x, path[i].y, 0))));
            }
        }
        return waypoints.ToArray();
    }

    /// <summary>
    /// Advances once per physics tick until the route ends or the coroutine is stopped; while a
    /// click animation plays it yields without moving, so the pet stands still during the reaction.
    /// </summary>
    protected System.Collections.IEnumerator FollowPathWalk(){

		// An empty route, as when the random target is the start tile, triggers a new StartWalk
		// right away.
		if(pathArray.Length <= 0){
            Debug.Log("pathArray.Length >>>" + pathArray.Length);
            StartWalk();
            yield break;
		}

        Waypoint currentWaypoint = pathArray[0];
		ChangeDirection(currentWaypoint.direction);
        while (true){
			if(!playClickAnimation){
				// check if current position is == target position then we change current waypoint to next target position
				if (mainIsoObj.position == currentWaypoint.pos){
					pathIndex ++;
					if (pathIndex >= pathArray.Length){
						// reset position when it reached the target point
						SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));
                        // Arrival starts a new route at once, so the pet keeps wandering until
                        // walking is stopped.
                        StartWalk();
						break;
					}else{
						currentWaypoint = pathArray[pathIndex];
						// only call change direction when it changed
						if (direction != currentWaypoint.direction){
							ChangeDirection(currentWaypoint.direction);
						}
					}
				}
				// MoveTowards never overshoots: within 0.025 of the waypoint it lands exactly on
				// it, which lets the equality check above detect arrival.
				mainIsoObj.position = Vector3.MoveTowards(mainIsoObj.position, currentWaypoint.pos, speed);
			}
            // Steps follow the fixed update rate, not the frame rate.
            yield return new WaitForFixedUpdate();
        }
    }

	/// <summary>
	/// Only records the direction; the matching clip and flip are applied on the next Update.
	/// </summary>
	public void ChangeDirection(DecorationDirection _direction){
		direction = _direction;
		needChangeAnimation = true;
	}

	/// <summary>
	/// Horizontal change wins over vertical: (2,3) to (3,3) gives RightTop, (2,3) to (2,4) gives
	/// LeftTop, and no movement falls through to RightBottom.
	/// </summary>
	protected DecorationDirection GetDirection(UnityEngine.Vector3 currentPos, UnityEngine.Vector3 targetPos){
		UnityEngine.Vector2 v = new UnityEngine.Vector2(targetPos.x - currentPos.x, targetPos.y - currentPos.y);
		if(v.x > 0){
			return DecorationDirection.RightTop;
		}else if(v.x < 0){
			return DecorationDirection.LeftBottom;
		}else if(v.y > 0){
			return DecorationDirection.LeftTop;
		}else{
			return DecorationDirection.RightBottom;
		}
	}
    /// <summary>
    /// LeftTop and RightBottom are drawn mirrored with X scale -1, and the two top-facing
    /// directions use the back clips; the zero-length DOScaleX tween sets the scale, and its
    /// OnComplete starts the looping clip.
    /// </summary>
    private void UpdateAnimation(){
		switch(animationStatus){
			case PetAnimationStatus.Idle:
                
				if(direction == DecorationDirection.LeftTop){
                    transform.DOScaleX(-1, 0).OnComplete(
                        () =>
                        { 
                            animationState.SetAnimation(0, idleAnimationString + backAnimationString, true);
                        }
                    );	

				} else if(direction == DecorationDirection.LeftBottom){
					transform.DOScaleX(1, 0).OnComplete(
                        () =>					
                        {
                            animationState.SetAnimation(0, idleAnimationString, true);
                       }
                    );
				} else if(direction == DecorationDirection.RightBottom){
					transform.DOScaleX(-1, 0).OnComplete(
                        () =>
                        {
							animationState.SetAnimation(0, idleAnimationString, true);
                        }
                    );
				} else if(direction == DecorationDirection.RightTop){
					transform.DOScaleX(1, 0).OnComplete(
                        () =>
							
                        {
							animationState.SetAnimation(0, idleAnimationString + backAnimationString, true);
						}
                   );
				}
			break;
			case PetAnimationStatus.Walk:
				if(direction == DecorationDirection.LeftTop){
                    transform.DOScaleX(-1, 0).OnComplete(
                        () =>
                        {
                            animationState.SetAnimation(0, walkAnimationString + backAnimationString, true);
                        }
                    );	

				} else if(direction == DecorationDirection.LeftBottom){
					transform.DOScaleX(1, 0).OnComplete(
                        () =>					
                        {
                            animationState.SetAnimation(0, walkAnimationString, true);
                       }
                    );
				} else if(direction == DecorationDirection.RightBottom){
					transform.DOScaleX(-1, 0).OnComplete(
                        () =>
                        {
							animationState.SetAnimation(0, walkAnimationString, true);
                        }
                    );
				} else if(direction == DecorationDirection.RightTop){
					transform.DOScaleX(1, 0).OnComplete(
                        () =>
							
                        {
							animationState.SetAnimation(0, walkAnimationString + backAnimationString, true);
						}
                   );
				}
			break;
			case PetAnimationStatus.OnGround:
				// Queues a fixed sequence on track 0: the first clip, onGround2 twice, then
				// onGround3, none of them looping.
				animationState.SetAnimation(0, onGroundAnimationString, false);
				animationState.AddAnimation(0, "onGround2", false, 0);
				animationState.AddAnimation(0, "onGround2", false, 0);
				animationState.AddAnimation(0, "onGround3", false, 0);
			break;
			case PetAnimationStatus.Reaction1:
				animationState.SetAnimation(0, reaction1AnimationString, false);
			break;
			case PetAnimationStatus.Reaction2:
				animationState.SetAnimation(0, reaction2AnimationString, false);
			break;
			default:
			break;
		}
	}

    public void SetIsoBoxColliderEnable(bool enable){
		isoBoxCollider.enabled = enable;
	}

	/// <summary>
	/// Ignored while a click animation is already running, so repeated taps do not restart the
	/// reaction.
	/// </summary>
	public void OnClick(){
		if(!playClickAnimation){
			playClickAnimation = true;
			SetAnimation(listRandomClickAnimation[UnityEngine.Random.Range(0, listRandomClickAnimation.Count)]);
		}		
	}
}
