/// <summary>
/// Binary heap for the path search's open set. The item that compares greatest comes out first;
/// each item keeps its own slot in heapIndex.
/// </summary>
public class Heap<T> where T : IHeapItem<T>
{
    /// <summary>
    /// Fixed capacity set by the constructor: callers must never hold more than maxHeapSize items
    /// at once, because Add never grows the array.
    /// </summary>
    private T[] items;
    private int currentItemCount;

    public Heap(int maxHeapSize)
    {
        items = new T[maxHeapSize];
    }

    public int Count
    {
        get { return currentItemCount; }
    }

    public void Add(T item)
    {
        // The index is set before SortUp because SortUp and Swap find the item through heapIndex;
        // the count grows only after the item is placed.
        item.heapIndex = currentItemCount;
        items[currentItemCount] = item;
        SortUp(item);
        currentItemCount++;
    }

    public T RemoveFirst()
    {
        T firstItem = items[0];
        // Callers must check Count first. The last item moves to the root and sinks; with one item
        // it replaces itself and SortDown stops at once.
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].heapIndex = 0;
        SortDown(items[0]);
        return firstItem;
    }

    /// <summary>
    /// This only sifts up, so call it after an item has come to compare greater than before.
    /// </summary>
    public void UpdateItem(T item)
    {
        SortUp(item);
    }

    public bool Contains(T item)
    {
        // A removed item keeps its old heapIndex, so the slot must also hold this very item.
        return item.heapIndex < currentItemCount && Equals(items[item.heapIndex], item);
    }

    private void SortDown(T item)
    {
        while (true)
        {
            int childIndexLeft = item.heapIndex * 2 + 1;
            int childIndexRight = item.heapIndex * 2 + 2;
            if (childIndexLeft >= currentItemCount)
            {
                return;
            }
            int swapIndex = childIndexLeft;
            // Descend toward the greater child, e.g. heapIndex 1 compares slots 3 and 4.
            if (childIndexRight < currentItemCount && items[childIndexLeft].CompareTo(items[childIndexRight]) < 0)
            {
                swapIndex = childIndexRight;
            }
            if (item.CompareTo(items[swapIndex]) >= 0)
            {
                return;
            }
            Swap(item, items[swapIndex]);
        }
    }

    private void SortUp(T item)
    {
        while (item.heapIndex > 0)
        {
            // The parent of slot 4 or slot 3 is slot 1, by integer division.
            T parentItem = items[(item.heapIndex - 1) / 2];
            if (item.CompareTo(parentItem) <= 0)
            {
                return;
            }
            Swap(item, parentItem);
        }
    }

    private void Swap(T itemA, T itemB)
    {
        // Both slots are written from the old indices before the indices are exchanged.
        items[itemA.heapIndex] = itemB;
        items[itemB.heapIndex] = itemA;
        int itemAIndex = itemA.heapIndex;
        itemA.heapIndex = itemB.heapIndex;
        itemB.heapIndex = itemAIndex;
    }
}

public interface IHeapItem<T> : System.IComparable<T>
{
    int heapIndex { get; set; }
}
