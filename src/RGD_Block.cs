/*
 * Records a block's buildable index, its pose relative to its parent, its dps type and its object
 * index. It also stores the indices of a networked component on the same object. These values
 * round-trip under fixed names through GetObjectData and the serialization constructor, and
 * subclasses add their own values on top.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of a block: what BlockCreator.CreateBlock needs to build it again. The pose is
/// local to the raft's pivot.
/// </summary>
[Serializable]
public class RGD_Block : RGD
{
    public int blockIndex;
    public SerializableVector3 LocalBlockPosition;
    public SerializableVector3 LocalBlockRotation;
    public int dpsType;
    /// <summary>
    /// This is the block's own ObjectIndex; the next two belong to its networked component, if one
    /// exists.
    /// </summary>
    public uint blockObjectIndex;
    public uint networkedObjectIndex;
    public uint networkedBehaviourIndex;

    public RGD_Block(RGDType type, Block block) : base(type)
    {
        blockIndex = block.buildableItem.UniqueIndex;
        LocalBlockPosition = new SerializableVector3(block.transform.localPosition);
        // localEulerAngles stores each axis in the range 0 to 360.
        LocalBlockRotation = new SerializableVector3(block.transform.localEulerAngles);
        dpsType = block.dpsType;
        blockObjectIndex = block.ObjectIndex;

        // GetComponent returns the first MonoBehaviour_Network on the block's object. When there
        // is none, both networked indices keep their value of 0.
        MonoBehaviour_Network networkedPart = block.GetComponent<MonoBehaviour_Network>();
        if (networkedPart != null)
        {
            networkedObjectIndex = networkedPart.ObjectIndex;
            networkedBehaviourIndex = networkedPart.BehaviourIndex;
        }
    }

    /// <summary>
    /// Entries are matched by name, and each cast must agree with the type GetObjectData wrote: int
    /// for the block index and dps type, uint for the three indices.
    /// </summary>
    public RGD_Block(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "BlockIndex": blockIndex = (int)entry.Value; break;
                case "LocalBlockPosition": LocalBlockPosition = (SerializableVector3)entry.Value; break;
                case "LocalBlockRotation": LocalBlockRotation = (SerializableVector3)entry.Value; break;
                case "DpsType": dpsType = (int)entry.Value; break;
                case "BlockObjectIndex": blockObjectIndex = (uint)entry.Value; break;
                case "NetworkedObjectIndex": networkedObjectIndex = (uint)entry.Value; break;
                case "NetworkedBehaviourIndex": networkedBehaviourIndex = (uint)entry.Value; break;
            }
        }
    }

    /// <summary>
    /// Virtual, so a record type can apply its extra values to the live block.
    /// </summary>
    public virtual void RestoreBlock(Block block)
    {
        // A plain block has no state beyond what BlockCreator.CreateBlock was given.
    }

    /// <summary>
    /// Every field is written even when no networked part was found, so those two indices are saved
    /// as 0.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("BlockIndex", blockIndex);
        info.AddValue("LocalBlockPosition", LocalBlockPosition);
        info.AddValue("LocalBlockRotation", LocalBlockRotation);
        info.AddValue("DpsType", dpsType);
        info.AddValue("BlockObjectIndex", blockObjectIndex);
        info.AddValue("NetworkedObjectIndex", networkedObjectIndex);
        info.AddValue("NetworkedBehaviourIndex", networkedBehaviourIndex);
    }

    /// <summary>
    /// -1 marks a block index that was never read.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        blockIndex = -1;
        // A zero pose and zero indices are what a save without those names loads with.
        LocalBlockPosition = new SerializableVector3(Vector3.zero);
        LocalBlockRotation = new SerializableVector3(Vector3.zero);
        dpsType = 0;
        blockObjectIndex = 0;
        networkedObjectIndex = 0;
        networkedBehaviourIndex = 0;
    }
}
