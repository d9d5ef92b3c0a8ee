/*
 * Grid cell for a path search: x and y place it, index sets whether it can be walked, gCost and
 * hCost add up to fCost, parent links back along a found path, and heapIndex stores the cell's
 * slot in a heap of IHeapItem items.
 */
using UnityEngine;

public class Node : IHeapItem<Node>, System.IComparable<Node> {
	
	public int		x;
	public int		y;

	public bool		walkable;
	
	public int		gCost;
	public int		hCost;
	
	public Node		parent;
	
	private int		_heapIndex;

	private int		_index;
	

	public Node(int _x, int _y) {
		x = _x;
		y = _y;
        index = 0;
	}

    public Node(Node _node)
    {
        x = _node.x;
        y = _node.y;
        index = _node.index;
        walkable = _node.walkable;
    }

    /// <summary>
    /// Setting index also sets walkable: zero is walkable, any other value is not.
    /// </summary>
    public int index
    {
        get { return _index; }
        set {
            _index = value;

            if (value == 0)
			{
				walkable = true;
			}
			else
			{
				walkable = false;
			}
        }
    }

	public int fCost
	{
		get {
			return gCost + hCost;
		}
	}
	
	public int heapIndex {
		get {
			return _heapIndex;
		}
		set {
			_heapIndex = value;
		}
	}

    /// <summary>
    /// Reversed order: a lower fCost, or on a tie a lower hCost, compares as greater, so a heap
    /// that keeps its greatest item on top gives the cheapest node first.
    /// </summary>
    public int CompareTo(Node node)
    {
        int compare = fCost.CompareTo(node.fCost);

        if (compare == 0) {
			compare = hCost.CompareTo(node.hCost);
		}

        return -compare;
    }
}
