/*
 * Base component for objects placed on the isometric grid. Init collects every IsoObject under
 * this GameObject, takes the first as the main one, and builds for each a list of footprint cells
 * from its size plus the cells flagged empty by child names. Position setters store the integer
 * cell in coordinateNode and move the IsoObjects, then the virtual SetSortingOrder turns each cell
 * into a sprite order that subclasses may replace. Update reapplies the animator state once per
 * isEditMode assignment, with stopCheck as a latch; Init must run before positions, coordinates or
 * sorting are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IsoTools;
using System.Linq;
using IsoTools.Physics;
using SolneNo.UI_Page;

public class IsoGameObject : MonoBehaviour
{
	/// <summary>
	/// Gap between the orders of neighbouring diagonals, leaving room to slot sprites between them,
	/// as NameDecoration does with its -1.
	/// </summary>
	protected const int SORTING_GROUP_SPACING = 4;

    public string   soundName;
    public int      id;
    public int      instanceId = -1; // -NUM : 방식별로 고정된 번호
    protected AnimatorState currentAnimatorState;

    private bool _isEditMode;

	protected bool stopCheck;

	protected MapController mapController;

    protected List<CoordinateNode> currentCoordinates;
    /// <summary>
    /// Holds the committed integer cell read by posX and posY; SetPositionInEditMode does not
    /// change it.
    /// </summary>
    protected CoordinateNode coordinateNode = new CoordinateNode(0, 0);
    /// <summary>
    /// Footprint cells per IsoObject, relative to its origin; each node also receives that cell's
    /// sorting order and animator state.
    /// </summary>
    protected Dictionary<IsoObject, List<CoordinateNode>> dictCoordinates = new Dictionary<IsoObject, List<CoordinateNode>>();
    protected Dictionary<IsoObject, List<CoordinateNode>> dictEmptyCoordinates = new Dictionary<IsoObject, List<CoordinateNode>>();

    protected List<IsoObject> isoObjList = new List<IsoObject>();

    /// <summary>
    /// GameObject의 편집모드 상태를 알리는 프로퍼티
    /// </summary>
    public bool isEditMode
    {
        get
        {
            return _isEditMode;
        }
        set
        {
            _isEditMode = value;
			// Clearing the latch makes the next Update apply the animator state for the new mode.
			stopCheck = false;
        }
    }

    /// <summary>
    /// X 좌표
    /// </summary>
    public int posX
    {
        get
        {
            return coordinateNode.x;
        }
        set
        {
			coordinateNode.x = value;
			mainIsoObj.positionX = value;
        }
    }

    /// <summary>
    /// Y좌표
    /// </summary>
    public int posY
    {
        get
        {
            return coordinateNode.y;
        }
        set
        {
			coordinateNode.y = value;
			mainIsoObj.positionY = value;
        }
    }

    /// <summary>
    /// 자식 오브젝트에 영향을 받지 않는 고유 X좌표, 만약 피봇 X,Y가 (2,1)이면 자식 오브젝트가 (2,1)에 속해있어도
    /// ObjPosX는 0이 된다.
    /// </summary>
    public int mainObjPosX
	{
		get
		{
			// Rounds the live float position, so during an edit-mode drag it can differ from posX:
			// 3.6 reads as 4 while posX keeps the last committed cell.
			return Mathf.RoundToInt(mainIsoObj.positionX);
		}
    }

    public int mainObjPosY
    {
        get
        {
            return Mathf.RoundToInt(mainIsoObj.positionY);
        }
    }

    public IsoObject mainIsoObj
    {
        get;
        protected set;
    }

    /// <summary>
    /// 오브젝트 타일의 원래 좌표
    /// </summary>
    protected List<CoordinateNode> originCoordinates
    {
        get
        {
            // With no footprint built yet a fresh empty list is returned, so callers iterate
            // nothing and any additions are discarded.
            if(dictCoordinates.Count > 0)
                return dictCoordinates[mainIsoObj];
            else
                return new List<CoordinateNode>();
        }
    }

    /// <summary>
    /// 오브젝트 타일의 빈 공간
    /// </summary>
    protected List<CoordinateNode> emptyCoordinates
    {
        get
        {
            if (dictEmptyCoordinates.Count > 0)
                return dictEmptyCoordinates[mainIsoObj];
            else
                return new List<CoordinateNode>();
        }
    }

    protected virtual void Awake()
    {
		mapController = FindObjectOfType<MapController>();
	}

    // Update is called once per frame
    protected virtual void Update()
    {
		// The switch runs once after each isEditMode assignment: Static while editing, Waiting
		// otherwise.
		if (stopCheck) return;

		// 편집모드 변경
		SetAnimatiorState(isEditMode ? AnimatorState.Static : AnimatorState.Waiting);
		stopCheck = true;
    }

    /// <summary>
    /// 오브젝트 초기 설정
    /// </summary>
    /// <param name="_x">X 좌표</param>
    /// <param name="_y">Y 좌표</param>
    public void Init(int _x, int _y)
    {
        // GetComponentsInChildren includes this GameObject's own IsoObject and lists it first, so
        // when it has one, that one becomes mainIsoObj.
        isoObjList = gameObject.GetComponentsInChildren<IsoObject>().ToList();
        mainIsoObj = isoObjList[0];

        // Coordinates must exist before SetPosition, because SetSortingOrder indexes
        // dictCoordinates for each IsoObject and a missing key throws.
        SetOriginCoordinates();
        SetPosition(_x, _y);
        SetAnimatiorState(AnimatorState.Waiting);
    }

    /// <summary>
    /// 오브젝트 타일의 원래 좌표와 빈공간 좌표 설정
    /// </summary>
    protected void SetOriginCoordinates()
    {
        for (int i = 0; i < isoObjList.Count; i++)
        {
            List<CoordinateNode> tempOC = new List<CoordinateNode>();
            List<CoordinateNode> tempEC = new List<CoordinateNode>();

            // Sizes are rounded, so 2 by 1 yields nodes (0,0) and (1,0), and a size of 1.4 counts
            // as one cell.
            for (int x = 0; x < Mathf.RoundToInt(isoObjList[i].sizeX); x++)
            {
                for (int y = 0; y < Mathf.RoundToInt(isoObjList[i].sizeY); y++)
                {
                    CoordinateNode originCoordinate = new CoordinateNode(x, y, isoObjList[i]);
                    tempOC.Add(originCoordinate);

                    Transform childTransform = isoObjList[i].transform.FindChildRecursively(x + "," + y);

                    if (childTransform != null)
                    {
                        foreach (Transform tChild in childTransform)
                        {
                            // Each matching child adds one entry, so two "Empty" children under
                            // the same cell add that cell twice.
                            if (tChild.name.Contains("Empty"))
                            {
                                tempEC.Add(new CoordinateNode(x, y));
                            }
                        }
                    }
                }
            }

            // Indexer assignment replaces earlier lists, so calling this again rebuilds rather
            // than appends.
            dictCoordinates[isoObjList[i]] = tempOC;
            dictEmptyCoordinates[isoObjList[i]] = tempEC;
        }
    }

    /// <summary>
    /// 오브젝트 타일의 좌표 get
    /// </summary>
    public List<CoordinateNode> GetCurrentCoordinates()
	{
        List<CoordinateNode> currentCoordinates = new List<CoordinateNode>();
        foreach (CoordinateNode originCoordinate in originCoordinates)
        {
            // Only the main IsoObject's footprint is offset: at posX 3, posY 5, origin (1,0)
            // becomes (4,5).
            currentCoordinates.Add(new CoordinateNode(posX + originCoordinate.x, posY + originCoordinate.y));
        }
        return currentCoordinates;
    }

    /// <summary>
    /// 오브젝트 타일의 좌표 get
    /// </summary>
    public List<CoordinateNode> PreviewCoordinates(int newX, int newY)
    {
        // Same offsetting for a candidate cell, without moving anything.
        var previewCoordinates = new List<CoordinateNode>();
        foreach (var originCoordinate in originCoordinates)
        {
            previewCoordinates.Add(new CoordinateNode(newX + originCoordinate.x, newY + originCoordinate.y));
        }
        return previewCoordinates;
    }

    /// <summary>
    /// 오브젝트 타일의 빈 공간 좌표 get
    /// </summary>
    public List<CoordinateNode> GetEmptyCoordinates()
    {
        List<CoordinateNode> currentCoordinates = new List<CoordinateNode>();
        foreach (var emptyCoordinate in emptyCoordinates)
        {
            currentCoordinates.Add(new CoordinateNode(posX + emptyCoordinate.x, posY + emptyCoordinate.y));
        }
        return currentCoordinates;
    }

    /// <summary>
    /// 오브젝트 타일을 newX, newY위치로 이동
    /// </summary>
    public List<CoordinateNode> SetPosition(int newX, int newY)
    {
		posX = newX;
		posY = newY;

		foreach(var isoObj in isoObjList)
        {
			isoObj.positionX = newX;
			isoObj.positionY = newY;
		}

		SetSortingOrder(newX, newY);

		return GetCurrentCoordinates();
    }

	public void SetPositionInEditMode(float newX, float newY)
	{
		foreach (var isoObj in isoObjList)
		{
			isoObj.positionX = newX;
			isoObj.positionY = newY;

            // mainIsoObj is first in isoObjList, so it is moved before the others copy its
            // localPosition and stack on it; coordinateNode and sorting stay unchanged.
            isoObj.transform.localPosition = mainIsoObj.transform.localPosition;
        }
	}

    /// <summary>
    /// 오브젝트 타일의 SpriteSortinOrder설정 오버라이드 하여 사용
    /// </summary>
    protected virtual void SetSortingOrder(int newX, int newY)
    {
		foreach (IsoObject item in isoObjList)
		{
			foreach (var node in dictCoordinates[item])
			{
                int unitValue = newX + node.x + newY + node.y;
                // The order falls by 4 per diagonal step: with maxSize 100, cell (2,3) gives 400 -
                // 5 * 4 = 380.
                int orderValue = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING;

                node.SetSpriteSortingOrder(orderValue);
			}
		}
    }

    /// <summary>
    /// 최고 Sorting Order로 변경
    /// </summary>
    public void SetHighestSpriteSortingOrder()
    {
        foreach (IsoObject item in isoObjList)
        {
            foreach (var node in dictCoordinates[item])
            {
                // Uses the rounded live position and twice the base offset, so each cell lands
                // maxSize * 4 above its normal order: maxSize 100 and unit 5 give 800 - 20 = 780.
                int unitValue = mainObjPosX + node.x + mainObjPosY + node.y;
                int orderValue = mapController.maxSize * SORTING_GROUP_SPACING * 2 - unitValue * SORTING_GROUP_SPACING;

                node.SetSpriteSortingOrder(orderValue);
            }
        }
    }

    /// <summary>
    /// 최저 Sorting Order로 변경
    /// </summary>
    public void SetLowestSpriteSortingOrder()
    {
        foreach (IsoObject item in isoObjList)
        {
            foreach (var node in dictCoordinates[item])
            {
                node.SetSpriteSortingOrder(0);
            }
        }
    }

    /// <summary>
    /// 오브젝트 타일의 애니메이션 설정
    /// </summary>
    public void SetAnimatiorState(AnimatorState state)
    {
		// Repeated states and None are ignored, so nodes are touched only on a real change.
		if (currentAnimatorState != state && state != AnimatorState.None)
		{
			currentAnimatorState = state;

			foreach (IsoObject item in isoObjList)
			{
				foreach (var node in dictCoordinates[item])
				{
					 node.SetAnimatiorState(state);
				}
			}
		}
    }

	/// <summary>
	/// Pushes currentAnimatorState to every node without the change check.
	/// </summary>
	public void FroceSetAnimatiorState()
	{
		foreach (IsoObject item in isoObjList)
		{
			foreach (var node in dictCoordinates[item])
			{
				node.SetAnimatiorState(currentAnimatorState);
			}
		}
	}
}
