/*
 * Places a wall segment at a grid cell. It shows its corner piece only on the map's x = 0 or y = 0
 * edges, removes its own collider, and spawns a Wallpaper child whose colliders are also removed.
 * The wall draws on the Wall sorting layer at 3 below its cell's base order, and Preview, Block
 * and Free pass their state on to the wallpaper.
 */
using UnityEngine;
using IsoTools;
using IsoTools.Physics;

public class Wall : IsoGameObject
{ 
    public GameObject wallCorner;
    public Wallpaper wallpaper;
    public int index;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(int _index, int _x, int _y, WallDecorationDirection dir, int _wallpaperId = 1)
    {
        Init(_x, _y);
        index = _index;
        if (wallCorner != null)
        {
            wallCorner.SetActive(_x == 0 || _y == 0);
        }
        Destroy(GetComponent<IsoBoxCollider>());

        SetAndChangeWallpaper(_wallpaperId, dir);
    }

    /// <summary>
    /// Each footprint node is ranked by its absolute cell. When the wall itself sits on the last
    /// column or row (maxX - 1 or maxY - 1), one extra cell is added, so with maxX 10 a wall at x 9
    /// is ranked as if at x 10.
    /// </summary>
    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject item in isoObjList)
        {
            foreach (CoordinateNode oC in dictCoordinates[item])
            {
                #region ORIGINAL
                int xBuffer = newX == mapController.maxX - 1 ? 1 : 0;
                int yBuffer = newY == mapController.maxY - 1 ? 1 : 0;
                int unitValue = newX + oC.x + xBuffer + newY + oC.y + yBuffer;
                int order = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING - 3;
                oC.SetSpriteSortingOrder(order);
                oC.SetSortingLayer(SortingLayerName.Wall);
                #endregion

            }
        }
    }

    /// <summary>
    /// Replaces the wallpaper only when the id changes. The old wallpaper is destroyed, and the new
    /// one is placed at the wall's cell and facing, parented to the wall, moved to the WallPaper
    /// sorting layer and stripped of its colliders.
    /// </summary>
    public void SetAndChangeWallpaper(int _id, WallDecorationDirection dir)
    {
        if (id != _id)
        {
            id = _id;
            if (wallpaper != null)
                Destroy(wallpaper.gameObject);
            wallpaper = mapController.SpawnWallpaper("Wallpaper_" + _id.ToString("10000"), _id);
            wallpaper.SetPosition(posX, posY, dir);
            wallpaper.transform.parent = transform;
            wallpaper.SetSortingLayer();
            foreach (IsoBoxCollider iC in wallpaper.GetComponentsInChildren<IsoBoxCollider>())
            {
                Destroy(iC);
            }
        }
    }

    #region RENDER
    public void Preview()
    {
        originCoordinates.ForEach(oc => oc.Preview());
        if(wallpaper != null)
        {
            wallpaper.Preview();
        }
    }

    public void Block()
    {
        originCoordinates.ForEach(oc => oc.Block());
        if (wallpaper != null)
        {
            wallpaper.Block();
        }
    }

    public void Free()
    {
        originCoordinates.ForEach(oc => oc.Free());
        if (wallpaper != null)
        {
            wallpaper.Free();
        }
    }
    #endregion

}
