/*
 * A wall decoration used as a wall's wallpaper. It sorts 2 below the cell's base order, between a
 * wall and other wall decorations, and can be moved to the WallPaper sorting layer, which Wall
 * does after spawning it.
 */
using UnityEngine;
using IsoTools;

public class Wallpaper : WallDecoration
{
    protected override void Awake()
    {
        base.Awake();
        
    }

    public void Init(int _x = 0, int _y = 0, WallDecorationDirection dir = WallDecorationDirection.Left)
    {
        base.Init(_x, _y, dir);
    }

    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject item in isoObjList)
        {
            foreach (CoordinateNode oC in dictCoordinates[item])
            {
                int xBuffer = newX == mapController.maxX - 1 ? 1 : 0;
                int yBuffer = newY == mapController.maxY - 1 ? 1 : 0;
                int unitValue = newX + oC.x + xBuffer + newY + oC.y + yBuffer;
                int order = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING - 2;
                oC.SetSpriteSortingOrder(order);
            }
        }
    }

    /// <summary>
    /// Applies the WallPaper layer to every footprint node of every IsoObject in the wallpaper.
    /// </summary>
    public void SetSortingLayer()
    {
        foreach (IsoObject item in isoObjList)
        {
            foreach (CoordinateNode oC in dictCoordinates[item])
            {
                oC.SetSortingLayer(SortingLayerName.WallPaper);
            }
        }
    }

    public void Preview()
    {
        originCoordinates.ForEach(oc => oc.Preview());
    }
}
