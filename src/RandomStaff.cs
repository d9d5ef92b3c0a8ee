/*
 * Drives a staff candidate who walks into the scene, waits for an answer given through a hire
 * popup, and then leaves. Init adds a collider and a collect item, then StartWalkIn sends the unit
 * down column x = -1 toward the door. NextMove steps currentStatus to the next enum value and
 * reacts to Wait, ResponseAnimation and Leave; at the last value it asks unitController to remove
 * the staff. ResponseAction forces the status to Wait and advances it, and Update runs the
 * optional timed delay before the next step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class RandomStaff : Unit
{
	private RandomStaffStatus currentStatus;
    private StaffData staffData;
    private Node doorNode;

	/// <summary>
	/// actionTime -1 means no pending timer; otherwise Update adds unscaled seconds to deltaTime
	/// until they reach actionTime.
	/// </summary>
	private float deltaTime = 0f;
	private float actionTime = -1f;
	
	private bool _isHire;
    public RandomStaff() {}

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
		// Uses unscaled time, so the delay runs even when the time scale is zero. With actionTime
		// 2 the check comes before the increment, so NextMove fires on the first frame after 2
		// seconds have built up.
		if(actionTime != -1f){
			if(deltaTime >= actionTime){
				actionTime = -1f;
				deltaTime = 0f;
				NextMove();
			}else{
				deltaTime += Time.unscaledDeltaTime;
			}
		}
	}

    /// <summary>
    /// Init the specified _x._y and _staffData.
    /// </summary>
    public void Init(int _x, int _y, StaffData _staffData, UnitController _unitController, Node _doorNode){
        staffData = _staffData;
        Init(_x, _y, staffData.id, staffData.defaultClothId, _unitController);
        doorNode = _doorNode;

        var isoBoxCollider = gameObject.AddComponent<IsoTools.Physics.IsoBoxCollider>();
		isoBoxCollider.size = new Vector3(1f, 1f, 2.5f);
		isoBoxCollider.offset = new Vector3(1f, 1f, 1f);

		collectItem = GameObject.Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();
		collectItem.transform.SetParent(mapController.mainScene.collectItemContainer, false);
		collectItem.parentTransform = mainIsoObj.transform;
		collectItem.blockRaycast = false;
		collectItem.deltaPosition = new Vector3(0, 65, 0);
		mapController.mainScene.SetCollectItemPosition(Camera.main);
		
        StartWalkIn();
    }

    private void StartWalkIn(){

        List<Waypoint> waypointList = new List<Waypoint>();

        // One waypoint per row, down to two rows short of the door: posY 10 with the door at y 3
        // gives rows 10 to 5. If posY is already below doorNode.y + 2, the route is empty.
        for(int y = posY; y >= doorNode.y + 2; y--){
            waypointList.Add(new Waypoint(new Vector3(-1, y, 0), DecorationDirection.RightBottom));
        }

        currentStatus = RandomStaffStatus.WalkToWait;
		aStatus = AnimationStatus.Walk;
        pathArray = waypointList.ToArray();
        pathIndex = 0;
        
        StopCoroutine("FollowPathWalk");
        StartCoroutine("FollowPathWalk");
    }

	public override void NextMove(){
		base.NextMove();
		// Enum.GetValues is ordered by underlying value, so Last is the highest status; reaching
		// it ends the sequence.
		if(currentStatus != ((RandomStaffStatus[])Enum.GetValues(typeof(RandomStaffStatus))).Cast<RandomStaffStatus>().Last()){
			currentStatus++;
			switch(currentStatus){
				case RandomStaffStatus.Wait:
					aStatus = AnimationStatus.Idle;
					needChangeAnimation = true;
					break;
				case RandomStaffStatus.ResponseAnimation:
					if(_isHire){
						aStatus = AnimationStatus.Happy;
						needChangeAnimation = true;
						actionTime = 2f;
					}else{
						// Not hired: the happy animation is skipped by advancing again at once.
						NextMove();
					}
				break;
				case RandomStaffStatus.Leave:
					StartLeave();
				break;	
			}
		}else{
			// end status
			unitController.RemoveRandomStaff();
		}
	}

    public void StartLeave(){
        StopCoroutine("FollowPathWalk");
        List<Waypoint> waypointList = new List<Waypoint>();

        // Leaves from the current rounded row down to row -5; starting from row 5, that is 11
        // waypoints.
        for(int y = Mathf.RoundToInt(mainIsoObj.position.y); y >= -5; y--){
            waypointList.Add(new Waypoint(new Vector3(-1, y, 0), DecorationDirection.RightBottom));
        }

        aStatus = AnimationStatus.Walk;
        pathArray = waypointList.ToArray();
        pathIndex = 0;
        StartCoroutine("FollowPathWalk");
    }

	public void ResponseAction(bool isHire){
		_isHire = isHire;
		// Once an answer is given, the collider and the collect item are removed.
		Destroy(GetComponent<IsoTools.Physics.IsoBoxCollider>());
		if(collectItem != null){
			Destroy(collectItem.gameObject);
			collectItem = null;
		}
		if(currentStatus == RandomStaffStatus.WalkToWait){
			StopCoroutine("FollowPathWalk");
		}
		// Forcing Wait before NextMove makes the next status the one after Wait, whatever state
		// the staff was in.
		currentStatus = RandomStaffStatus.Wait;
		NextMove();
	}

    public void OnClick(){
		PopupHireStaff popup = SolneNo.UI_Page.PageManager.OpenPopup(SolneNo.UI_Page.PageManager.popupResourcesPath + "PopupHireStaff", 0.3f, SolneNo.UI_Page.PopupPage.PopupTag.DoesNotGetDestroy) as PopupHireStaff;
		popup.UpdateContent(staffData, saHead.skeletonDataAsset, saBody.skeletonDataAsset);
		popup.popupResultButton = mapController.mainScene.OnPopupButtonClick;
    }
}
