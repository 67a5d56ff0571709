using UnityEngine;

/// <summary>
/// A piece built on the raft, under the raft's pivot.
/// </summary>
public class Block : MonoBehaviour_ID
{
    public uint ObjectIndex;
    public Item_Base buildableItem;
    public int dpsType;

    /// <summary>
    /// A block with a networked part (such as an anchor) is saved by that part, with its own state.
    /// </summary>
    public override RGD Serialize_Save()
    {
        return GetComponent<MonoBehaviour_Network>() == null ? new RGD_Block(RGDType.Block, this) : null;
    }
}
