/*
 * Mission NPC that walks in down column -1 to the door row, wanders, and walks out to row -5. Each
 * phase is a NPCMissionUnitStatus value; NextMove advances it by one in declaration order, starts
 * the matching walk, and after the last value asks the UnitController to remove the NPC. With
 * mission data, a click collider and a floating item icon are attached; OnClick opens the mission
 * popup and Leave shows the coin reward and cuts the sequence short.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using IsoTools.Physics;
using SolneNo.UI_Page;

public class NPCMissionUnit : Unit
{
    private NPCMissionUnitStatus currentStatus;
    public bool isLeaving
    {
        get
        {
            // True for both exit phases, so an NPC still heading to the door already counts as
            // leaving.
            return currentStatus == NPCMissionUnitStatus.Leave || currentStatus == NPCMissionUnitStatus.WalkToDoor;
        }
    }

    private Node doorNode;
    private NPCMissionData npcMissionData;

    private float deltaTime;
    private float actionTime = -1;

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

        if (actionTime != -1)
        {
            if (deltaTime >= actionTime)
            {
                actionTime = -1;
                deltaTime = 0;

                NextMove();
            }
            else
            {
                deltaTime += Time.unscaledDeltaTime;
            }
        }
    }

    public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController, Node _doorNode, NPCMissionData _npcMissionData)
    {
        Init(_x, _y, _headId, _bodyId, _unitController);

        doorNode = _doorNode;

        // Without mission data the NPC gets neither the collider nor the floating item.
        if(_npcMissionData != null)
        {
            npcMissionData = _npcMissionData;

            //클릭영역 설정
            IsoBoxCollider collider = gameObject.AddComponent<IsoBoxCollider>();
            collider.size = new Vector3(1, 1, 2.5f);
            collider.offset = new Vector3(1, 1, 1);

            collectItem = Instantiate((GameObject)Singleton<AssetManager>.Instance.GetObjectByName("CollectItem")).GetComponent<CollectItem>();
            collectItem.UpdateContent(npcMissionData.itemId, null);
            collectItem.transform.SetParent(mapController.mainScene.collectItemContainer, false);

            // The icon is placed relative to mainIsoObj's transform with a 65 unit vertical
            // offset.
            collectItem.deltaPosition = new Vector3(0f, 65, 0f);
            collectItem.parentTransform = mainIsoObj.transform;
            collectItem.blockRaycast = false;

            mapController.mainScene.SetCollectItemPosition(Camera.main);
        }

        StartWalkIn();
    }

    /// <summary>
    /// NPC 입장
    /// </summary>
    private void StartWalkIn()
    {
        List<Waypoint> tempWayPoint = new List<Waypoint>();

        // Steps down column -1 from the current row: posY 8 and door row 3 give (-1,8) through
        // (-1,3), six points, then (0,3); if posY is below the door row only that last point
        // remains.
        for(int i = posY; i >= doorNode.y; i--)
        {
            tempWayPoint.Add(new Waypoint(new Vector3(-1, i, 0), DecorationDirection.RightBottom));
        }

        tempWayPoint.Add(new Waypoint(new Vector3(0, doorNode.y, 0), DecorationDirection.RightTop));

        currentStatus = NPCMissionUnitStatus.WalkToRestaurant;
        aStatus = AnimationStatus.Walk;

        pathArray = tempWayPoint.ToArray();
        pathIndex = 0;

        // Stopping by name first keeps a single FollowPathWalk coroutine on pathArray.
        StopCoroutine("FollowPathWalk");
        StartCoroutine("FollowPathWalk");
    }

    /// <summary>
    /// Random MousePos Walk
    /// </summary>
    private void RandomWalk()
    {
        currentStatus = NPCMissionUnitStatus.RandomWalk;

        StartWalk(mapController.GetAvaiableNode(posX, posY));
    }

    /// <summary>
    /// NPC 퇴장
    /// </summary>
    private void StartLeave()
    {
        List<Waypoint> tempWayPoint = new List<Waypoint>();

        // Goes back to column -1 at the door row, then walks from the current row down to -5: posY
        // 3 gives ten waypoints in all.
        tempWayPoint.Add(new Waypoint(new Vector3(-1, doorNode.y, 0), DecorationDirection.LeftBottom));

        for (int i = posY; i >= -5; i--)
        {
            tempWayPoint.Add(new Waypoint(new Vector3(-1, i, 0), DecorationDirection.RightBottom));
        }

        aStatus = AnimationStatus.Walk;
        pathArray = tempWayPoint.ToArray();
        pathIndex = 0;

        StopCoroutine("FollowPathWalk");
        StartCoroutine("FollowPathWalk");
    }

	private void FroceLeave()
	{
        StopCoroutine("FollowPathWalk");

        //보는 방향으로 바로 퇴장하도록 설정
        List<Waypoint> tempWayPoint = new List<Waypoint>();

        // Uses the rounded live y of mainIsoObj rather than posY, so the exit starts from where
        // the NPC currently is on its path.
        for (int i = Mathf.RoundToInt(mainIsoObj.position.y); i >= -5; i--)
        {
            tempWayPoint.Add(new Waypoint(new Vector3(-1, i, 0), DecorationDirection.RightBottom));
        }

        aStatus = AnimationStatus.Walk;
        pathArray = tempWayPoint.ToArray();
        pathIndex = 0;

        StartCoroutine("FollowPathWalk");
    }

    public override void NextMove()
    {
        base.NextMove();

        // Only below the last declared value is the status incremented, so the phase order is the
        // enum's declaration order.
        if (currentStatus != System.Enum.GetValues(typeof(NPCMissionUnitStatus)).Cast<NPCMissionUnitStatus>().Last())
        {
            currentStatus++;

            switch (currentStatus)
            {
                case NPCMissionUnitStatus.RandomWalk:
                case NPCMissionUnitStatus.LoopStatus:
                    RandomWalk();
                    break;

				// Happy has no action of its own: NextMove recurses at once to the following
				// status.
				case NPCMissionUnitStatus.Happy:
					NextMove();
					break;

				case NPCMissionUnitStatus.WalkToDoor:
                    StartWalk(doorNode);
                    break;

                case NPCMissionUnitStatus.Leave:
                    StartLeave();
                    break;
            }
        }
        else
        {
            // After the last status the NPC is handed to the UnitController for removal.
            unitController.RemoveNpc();
        }
    }

    public void Leave(bool isComplete)
    {
        if (isComplete)
        {
            // On completion the floating item becomes a coin of rewardCoin and is animated toward
            // the coin image before being destroyed below.
            collectItem.imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
            collectItem.amount = npcMissionData.rewardCoin;
            mapController.mainScene.PlayCollectItemAnimation(collectItem, mapController.mainScene.imageCoin.rectTransform.position, 50);
        }

        Destroy(GetComponent<IsoBoxCollider>());

        if (collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }

        // An NPC still walking in exits at once from where it stands; otherwise the status is set
        // to Happy so NextMove moves to the status after it.
        if (currentStatus == NPCMissionUnitStatus.WalkToRestaurant)
        {
            currentStatus = NPCMissionUnitStatus.Leave;
            FroceLeave();
        }
        else
        {
            currentStatus = NPCMissionUnitStatus.Happy;
            NextMove();
        }
    }

    /// <summary>
    /// NPC 클릭
    /// </summary>
    public void OnClick()
    {
        // The popup opens with the DoesNotGetDestroy tag, and its result callback goes to the main
        // scene's popup handler.
        PopupNPCMission popupNPCMission = PageManager.OpenPopup(SolneNo.UI_Page.PageManager.popupResourcesPath + "PopupNPCMission", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupNPCMission;
        popupNPCMission.UpdateContent(npcMissionData, saHead.skeletonDataAsset, saBody.skeletonDataAsset);
        popupNPCMission.popupResultButton = mapController.mainScene.OnPopupButtonClick;
    }
}
