/*
 * Base class for placeable map objects that can face several directions. Each direction is backed
 * by its own child iso object, and only that child is shown. Init maps children to directions by
 * name and shows the starting one. StartRotate cycles the facing and remembers the direction held
 * before rotation began. SetPosition commits a position and facing, ends the rotation and writes
 * both back to the bound instance data. Block and Free mark the object's original coordinates as
 * occupied or free.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Decoration : IsoGameObject
{
    public bool hasRotated = false;
    protected DecorationDirection _lastDirection;
    DecorationInstanceData _decorationInstance;
    public bool getFromInventory = false;

    protected bool _movable = true;
    protected bool _storable = true;
    protected bool _clickable = true;

    protected DecorationDirection _currentDirection = DecorationDirection.LeftTop;
    /// <summary>
    /// Filled by Init from child names. Every direction passed to SetDirection needs an entry here,
    /// or the lookup throws KeyNotFoundException.
    /// </summary>
    protected Dictionary<DecorationDirection, IsoTools.IsoObject> directionIsoObjDic = new Dictionary<DecorationDirection, IsoTools.IsoObject>();

    public bool movable
    {
        get { return _movable; }
        protected set { _movable = value; }
    }

    public bool storable
    {
        get { return _storable; }
        protected set { _storable = value; }
    }

    public bool clickable
    {
        get { return _clickable; }
        protected set { _clickable = value; }
    }

    public DecorationDirection currentDirection
    {
        get { return _currentDirection; }
        private set { _currentDirection = value; }
    }

    public DecorationDirection lastDirection
    {
        get { return _lastDirection; }
        private set { _lastDirection = value; }
    }

    public DecorationInstanceData decorationInstance
    {
        get { return _decorationInstance; }
        set
        {
            _decorationInstance = value;
            // The id is read at once, so assigning null throws here.
            instanceId = _decorationInstance.id;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(DecorationInstanceData _decorationInstance)
    {
        Init(
            _decorationInstance.x, 
            _decorationInstance.y, 
            _decorationInstance.direction);

        this.decorationInstance = _decorationInstance;
        // Marks the data as placed on the map rather than held in inventory.
        decorationInstance.isInventory = false;
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftTop, bool m = true, bool s = true)
    {
        base.Init(_x, _y);

        this._movable = m;
        this._storable = s;

        // A child whose name contains several direction words is registered for each of them. A
        // later child with the same word replaces an earlier one.
        foreach (Transform t in transform)
        {
            if(t.name.Contains("LeftTop"))
            {
                directionIsoObjDic[DecorationDirection.LeftTop] = t.GetComponent<IsoTools.IsoObject>();
            }
            if (t.name.Contains("RightTop"))
            {
                directionIsoObjDic[DecorationDirection.RightTop] = t.GetComponent<IsoTools.IsoObject>();
            }
            if (t.name.Contains("LeftBottom"))
            {
                directionIsoObjDic[DecorationDirection.LeftBottom] = t.GetComponent<IsoTools.IsoObject>();
            }
            if (t.name.Contains("RightBottom"))
            {
                directionIsoObjDic[DecorationDirection.RightBottom] = t.GetComponent<IsoTools.IsoObject>();
            }
        }

        SetDirection(_dir);

    }

    public void StartRotate()
    {
        // Only the first rotation of a session saves the starting direction, so repeated taps
        // still remember where rotation began until EndRotate.
        if (!hasRotated)
        {
            lastDirection = currentDirection;
            hasRotated = true;
        }

        // Steps through the enum in declaration order and wraps to LeftTop after the last value.
        if (currentDirection != System.Enum.GetValues(typeof(DecorationDirection)).Cast<DecorationDirection>().Last())
        {
            currentDirection += 1;
        }
        else
        {
            currentDirection = DecorationDirection.LeftTop;
        }

        SetDirection(currentDirection);
    }

    protected void EndRotate()
    {
        lastDirection = DecorationDirection.None;
        hasRotated = false;
    }

    public virtual void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        SetDirection(newDirection);
        // Committing a position ends the rotation session, so later coordinate lookups use the
        // current facing.
        EndRotate();
        if (_decorationInstance != null)
        {
            _decorationInstance.x = newX;
            _decorationInstance.y = newY;
            _decorationInstance.direction = newDirection;
            _decorationInstance.isInventory = false;
        }
        SetPosition(newX, newY);
    }

    protected void SetDirection(DecorationDirection newDirection)
    {
        currentDirection = newDirection;

        foreach (KeyValuePair<DecorationDirection, IsoTools.IsoObject> pair in directionIsoObjDic)
        {
            // Hiding every registered child first leaves only the chosen one visible. That child
            // becomes the mainIsoObj used for coordinates.
            pair.Value.gameObject.SetActive(false);            
        }
        this.mainIsoObj = directionIsoObjDic[newDirection];

        currentDirection = newDirection;
        directionIsoObjDic[newDirection].gameObject.SetActive(true);

        FroceSetAnimatiorState();

    }

    public List<CoordinateNode> GetCoordinatesByLastDirection()
    {
        // While rotating, this uses the footprint of the pre-rotation direction, otherwise the
        // current one. Coordinates are relative offsets added to posX and posY, so an offset (1,
        // 0) at position (3, 4) gives (4, 4).
        IsoTools.IsoObject obj = (lastDirection == DecorationDirection.None ? mainIsoObj : directionIsoObjDic[lastDirection]);

        List<CoordinateNode> originCoors = dictCoordinates[obj];
        List<CoordinateNode> newCoors = new List<CoordinateNode>();
        foreach (CoordinateNode coor in originCoors)
        {
            newCoors.Add(new CoordinateNode(posX + coor.x, posY + coor.y));
        }
        return newCoors;
    }

    public void Block()
    {
        // Marks each original coordinate node as occupied; Free releases them the same way.
        originCoordinates.ForEach((oc) => { oc.Block(); });
    }

    public void Free()
    {
        originCoordinates.ForEach((oc) => { oc.Free(); });
    }

    public virtual void OnClick()
    {

        Debug.Log(name + ", type: " + GetType());

    }
}
