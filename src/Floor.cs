/*
 * Represents one map floor cell. Init places it, removes its own IsoBoxCollider and spawns a
 * FloorTile through the MapController, then parents the tile under it and strips the tile's
 * colliders too. The empty sorting override leaves this object's sprite order unchanged when it
 * moves, so ordering comes from the tile. Preview, Block and Free apply the same call to this
 * object's footprint nodes and then to the tile.
 */
using UnityEngine;
using IsoTools;
using IsoTools.Physics;

public class Floor : IsoGameObject
{
    public FloorTile	floorTile;
	public int			index;

	/////////////////////////////////////////////////////////////////////////////////
	// 함수

    protected override void Awake()
	{
        base.Awake();
    }

	public void Init(int _index, int _x, int _y, int _floorTileId = 1)
	{
		// Base Init runs before the tile is spawned, so this object's footprint lists come from
		// its own children and never include the tile's IsoObjects.
		Init(_x, _y);

		index = _index;
		Destroy(GetComponent<IsoBoxCollider>());

		SetAndChangeFloorTile(_floorTileId);
	}
	
	protected override void SetSortingOrder(int newX, int newY)
	{
	}

	/////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 오브젝트에서 지도 편집 모드일 때와 아닐 때 설정할 기능
	/// </summary>
	public void InEditMode(bool isInEditMode)
	{
		floorTile.SetEditMode(isInEditMode);
	}

    public void SetAndChangeFloorTile(int _id)
	{
        // Asking for the current id does nothing; otherwise the old tile is destroyed and
        // replaced.
        if(id != _id)
		{
            id = _id;

            if(floorTile != null)
			{
                Destroy(floorTile.gameObject);
            }

            // The custom numeric format keeps 6 as a literal and pads the id to four digits, so id
            // 1 requests "Floor_60001".
            floorTile = mapController.SpawnFloorTile("Floor_" + _id.ToString("60000"), _id);
            floorTile.SetPosition(posX, posY);
            floorTile.transform.parent = gameObject.transform;
            floorTile.SetEditMode(mapController.isEditMode);

            IsoBoxCollider[] isoBoxColliders = floorTile.GetComponentsInChildren<IsoBoxCollider>();
            foreach(IsoBoxCollider isoBoxCollider in isoBoxColliders)
            {
                Destroy(isoBoxCollider);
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

        if (floorTile != null)
            floorTile.Preview();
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

        if (floorTile != null)
            floorTile.Block();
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

        if (floorTile != null)
            floorTile.Free();
    }
}
