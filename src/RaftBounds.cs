using UnityEngine;

/// <summary>
/// The extent of the blocks built on the raft, in the raft pivot's space.
/// </summary>
public class RaftBounds : MonoBehaviour
{
    public Vector3 min;
    public Vector3 max;

    public void Initialize()
    {
        Transform pivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        min = max = Vector3.zero;
        foreach (Block block in pivot.GetComponentsInChildren<Block>())
        {
            Vector3 p = block.transform.localPosition;
            min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
            max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
        }
    }
}
