using UnityEngine;

/// <summary>
/// A piece built on the raft, under the raft's pivot.
/// </summary>
public class Block : MonoBehaviour
{
    public uint ObjectIndex;
    public Item_Base buildableItem;
    public int dpsType;
}
