/*
 * Places a decoration on a wall, with one child IsoObject per facing, found by Left or Right in
 * the child's name. Only the child for the current facing is active, and that child serves as
 * mainIsoObj. Rotation steps through facings while remembering the facing from before the first
 * turn, so GetCoordinatesByLastDirection still returns the old footprint until SetPosition commits
 * the new cell and facing, clears that memory and writes both into the DecorationInstanceData.
 * Sorting sits 1 below the cell's base order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IsoTools;

public class WallDecoration : IsoGameObject
{
    public bool hasRotated = false;
    protected bool _movable = true;
    protected bool _storable = true;
    public bool movable
    {
        get { return _movable; }
        protected set
        {
            _movable = value;
        }
    }
    public bool storable
    {
        get { return _storable; }
        protected set
        {
            _storable = value;
        }
    }

    private WallDecorationDirection _currentDirection = WallDecorationDirection.Left;
    private WallDecorationDirection _lastDirection;
    private DecorationInstanceData _decorationInstance;
    private Dictionary<WallDecorationDirection, IsoObject> directionIsoObjDic = new Dictionary<WallDecorationDirection, IsoObject>();
    public bool getFromInventory = false;

    public WallDecorationDirection currentDirection
    {
        get { return _currentDirection; }
        private set { _currentDirection = value; }
    }

    public WallDecorationDirection lastDirection
    {
        get { return _lastDirection; }
        private set { _lastDirection = value; }
    }

    public DecorationInstanceData decorationInstance
    {
        get { return _decorationInstance; }
        // Setting the instance data also copies its id into instanceId, so assigning null throws
        // here.
        set
        {
            _decorationInstance = value;
            instanceId = _decorationInstance.id;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Data-driven setup; it places the decoration at the stored cell and facing and marks it as
    /// not in the inventory.
    /// </summary>
    public void Init(DecorationInstanceData _decorationInstance)
    {
        Init(_decorationInstance.x, _decorationInstance.y, (WallDecorationDirection)_decorationInstance.direction);
        decorationInstance = _decorationInstance;
        decorationInstance.isInventory = false;
    }

    /// <summary>
    /// Maps facings to children by name. A requested facing with no matching child makes
    /// SetDirection throw on the dictionary lookup.
    /// </summary>
    public void Init(int _x = 0, int _y = 0, WallDecorationDirection _dir = WallDecorationDirection.Left)
    {
        base.Init(_x, _y);

        foreach (Transform child in transform)
        {
            if (child.name.Contains("Left"))
            {
                directionIsoObjDic[WallDecorationDirection.Left] = child.GetComponent<IsoObject>();
            }
            if (child.name.Contains("Right"))
            {
                directionIsoObjDic[WallDecorationDirection.Right] = child.GetComponent<IsoObject>();
            }
        }

        SetDirection(_dir);
    }

    /// <summary>
    /// Advances to the next enum value and wraps to Left after the last declared one. lastDirection
    /// is captured only on the first turn, so after several turns it still holds the facing from
    /// before rotating.
    /// </summary>
    public void StartRotate()
    {
        if (!hasRotated)
        {
            lastDirection = currentDirection;
            hasRotated = true;
        }
        if (currentDirection != Enum.GetValues(typeof(WallDecorationDirection)).Cast<WallDecorationDirection>().Last())
        {
            currentDirection = currentDirection + 1;
        }
        else
        {
            currentDirection = WallDecorationDirection.Left;
        }
        SetDirection(currentDirection);
    }

    public void StartRotate(WallDecorationDirection newDir)
    {
        if (!hasRotated)
        {
            lastDirection = currentDirection;
            hasRotated = true;
        }
        currentDirection = newDir;
        SetDirection(currentDirection);
    }

    /// <summary>
    /// None marks that no rotation is pending, which GetCoordinatesByLastDirection checks.
    /// </summary>
    protected void EndRotate()
    {
        lastDirection = WallDecorationDirection.None;
        hasRotated = false;
    }

    /// <summary>
    /// Commits a move. The facing is set first, so mainIsoObj already points at the chosen child
    /// when the base SetPosition runs; then the pending rotation is cleared and the instance data
    /// updated.
    /// </summary>
    public virtual void SetPosition(int newX, int newY, WallDecorationDirection newDirection)
    {
        SetDirection(newDirection);
        EndRotate();
        if (decorationInstance != null)
        {
            decorationInstance.x = newX;
            decorationInstance.y = newY;
            decorationInstance.direction = (DecorationDirection)newDirection;
            decorationInstance.isInventory = false;
        }
        SetPosition(newX, newY);
    }

    /// <summary>
    /// Same cell ranking as Wall, but 1 below the base order, and no sorting layer is set here.
    /// </summary>
    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject item in isoObjList)
        {
            foreach (CoordinateNode oC in dictCoordinates[item])
            {
                int xBuffer = newX == mapController.maxX - 1 ? 1 : 0;
                int yBuffer = newY == mapController.maxY - 1 ? 1 : 0;
                int unitValue = newX + oC.x + xBuffer + newY + oC.y + yBuffer;
                int order = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING - 1;
                oC.SetSpriteSortingOrder(order);
            }
        }
    }


    /// <summary>
    /// Hides every facing child, then activates the chosen one and makes it mainIsoObj.
    /// </summary>
    protected void SetDirection(WallDecorationDirection newDirection)
    {
        currentDirection = newDirection;
        foreach (KeyValuePair<WallDecorationDirection, IsoObject> isoObj in directionIsoObjDic)
        {
            isoObj.Value.gameObject.SetActive(false);
        }
        mainIsoObj = directionIsoObjDic[newDirection];
        mainIsoObj.gameObject.SetActive(true);
        currentDirection = newDirection;
        FroceSetAnimatiorState();
    }

    /// <summary>
    /// Returns the absolute cells of the footprint: the relative nodes of the pre-rotation child,
    /// or of the current child when no rotation is pending, offset by posX and posY. A node (1,0)
    /// at position (4,2) becomes (5,2).
    /// </summary>
    public List<CoordinateNode> GetCoordinatesByLastDirection()
    {
        IsoObject isoObj = lastDirection != WallDecorationDirection.None ? directionIsoObjDic[lastDirection] : mainIsoObj;
        List<CoordinateNode> coordinateNodes = dictCoordinates[isoObj];
        List<CoordinateNode> result = new List<CoordinateNode>();
        foreach(CoordinateNode node in coordinateNodes)
        {
            result.Add(new CoordinateNode(posX + node.x, posY + node.y));
        }
        return result;
    }

    #region RENDER
    public void Block()
    {
        originCoordinates.ForEach(oc => oc.Block());
    }

    public void Free()
    {
        originCoordinates.ForEach(oc => oc.Free());
    }

    virtual public void OnClick()
    {
        Debug.Log(name + ", type: " + this.GetType());
    }
    #endregion

}
