/// <summary>
/// The beds of the raft, known on every peer by their network indices.
/// </summary>
public class BedManager : MonoBehaviour_Network
{
}
