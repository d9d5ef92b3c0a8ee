/// <summary>
/// A staff standing spot on a supplier decoration, stored as a cell offset. mapX/mapY recompute the
/// map position from the decoration's current position; for example, posX 8 plus x 1 gives 9.
/// </summary>
public class StaffPosition
{
    public int x;
    public int y;
    public DecorationDirection direction;
    public bool available;
    public SupplierDecoration supplierDeco;

    public StaffPosition()
    {

    }

    public StaffPosition(int _x, int _y, DecorationDirection _direction, SupplierDecoration _supplierDeco)
    {
        x = _x;
        y = _y;
        direction = _direction;
        supplierDeco = _supplierDeco;
        available = true;
    }

    public int mapX
    {
        get
        {
            return supplierDeco.posX + x;
        }
    }

    public int mapY
    {
        get
        {
            return supplierDeco.posY + y;
        }
    }
}
