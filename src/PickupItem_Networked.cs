/// <summary>
/// A pickup known on every peer by its ObjectIndex; a floating item also knows the spawner it came from.
/// </summary>
public class PickupItem_Networked : MonoBehaviour_Network
{
    public uint spawnerIndex;
    public int spawnableIndex;
    public int poolDuplicateIndex;
}
