/*
 * Visual tile owned by a Floor: it mirrors Preview, Block and Free onto its main footprint nodes
 * and outlines them in black while editing.
 */
using UnityEngine;
using IsoTools;

public class FloorTile : IsoGameObject
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(int _x = 0, int _y = 0)
    {
        base.Init(_x, _y);
    }
    
    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject item in isoObjList)
        {
            // Every node of every child IsoObject is reordered, not only the main footprint.
            foreach (var node in dictCoordinates[item])
            {
                // The order is the row-major cell index minus maxSize: with maxY 10 and maxSize
                // 100, cell (2,3) gives (100 - 23) * -1 = -77.
                int orderValue = (mapController.maxSize - ((newX + node.x) * mapController.maxY + (newY + node.y))) * -1;

                node.SetSpriteSortingOrder(orderValue);
            }
        }
    }

    /// <summary>
    /// 미리보기를 위해 오브젝트 호출
    /// </summary>
    public void Preview()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Preview();
        });
    }

    /// <summary>
    /// Block
    /// </summary>
    public void Block()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Block();
        });
    }

    /// <summary>
    /// 되돌리기
    /// </summary>
    public void Free()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Free();
        });
    }

	/////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 바닥 오브젝트의 편집 모드 설정
	/// </summary>
	public void SetEditMode(bool isEdit)
	{
		originCoordinates.ForEach(oc =>
		{
			oc.UpdateOutline(isEdit, Color.black);
		});
	}
}
