/// <summary>
/// Stores a tile position, truncating float inputs toward zero into integers.
/// </summary>
[System.Serializable()]
public class FOWTile
{
    public int x, y;

    public FOWTile(float newX, float newY)
    {
        x = (int)newX;
        y = (int)newY;
    }
}
