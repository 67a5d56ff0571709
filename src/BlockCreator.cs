using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's building: places blocks under the raft's pivot and finds them by index.
/// </summary>
public class BlockCreator : MonoBehaviour
{
    public const float MaxHeight = 20f;

    public bool aimingWithPlaceable;

    private static readonly List<Block> placedBlocks = new List<Block>();

    public static Block GetBlockByObjectIndex(uint objectIndex)
    {
        return placedBlocks.Find(b => b != null && b.ObjectIndex == objectIndex);
    }

    /// <summary>
    /// A block of the item at a position and rotation local to the raft's pivot, with the given
    /// indices for itself and for its networked part.
    /// </summary>
    public Block CreateBlock(Item_Base item, Vector3 localPosition, Vector3 localEulerAngles, int dpsType, bool restoring, uint objectIndex, uint networkedObjectIndex, uint networkedBehaviourIndex)
    {
        Transform pivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        Block block = Instantiate(item.blockPrefab, pivot.TransformPoint(localPosition), pivot.rotation * Quaternion.Euler(localEulerAngles));
        block.transform.SetParent(pivot);
        block.buildableItem = item;
        block.dpsType = dpsType;
        block.ObjectIndex = objectIndex;

        MonoBehaviour_Network networked = block.GetComponent<MonoBehaviour_Network>();
        if (networked != null)
        {
            networked.ObjectIndex = networkedObjectIndex;
            networked.BehaviourIndex = networkedBehaviourIndex;
            NetworkUpdateManager.AddBehaviour(networked);
        }

        placedBlocks.RemoveAll(b => b == null);
        placedBlocks.Add(block);
        block.SendMessage("OnBlockPlaced", SendMessageOptions.DontRequireReceiver);
        return block;
    }
}
