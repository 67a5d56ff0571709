/*
 * Captures a spawned floating pickup: the spawner UniqueIndex and spawnable key that
 * ObjectSpawner.SpawnItem stamps on it, its world pose, its network indices and its pool duplicate
 * index. These fields line up with SpawnItem's parameters. The spawnable key is the value
 * ObjectSpawner.GetSpawnableFromIndex looks up.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of one floating item: which spawner and spawnable made it, its pose and indices.
/// </summary>
[Serializable]
public class RGD_FloatingItem : SerializableBehaviour
{
    public uint spawnerIndex;
    public int uniqueSpawnableIndex;
    public SerializableVector3 Position;
    public SerializableVector3 Rotation;
    public uint floatingObjectIndex;
    public uint behaviourIndex;
    public int poolDuplicateIndex;

    /// <summary>
    /// Every value is read from the live item. The pose is in world space, with Euler angles from 0
    /// to 360 on each axis.
    /// </summary>
    public RGD_FloatingItem(PickupItem_Networked item)
    {
        spawnerIndex = item.spawnerIndex;
        uniqueSpawnableIndex = item.spawnableIndex;
        Position = new SerializableVector3(item.transform.position);
        Rotation = new SerializableVector3(item.transform.eulerAngles);
        // This is the item's ObjectIndex, the key PickupObjectManager tracks it by.
        floatingObjectIndex = item.ObjectIndex;
        behaviourIndex = item.BehaviourIndex;
        poolDuplicateIndex = item.poolDuplicateIndex;
    }

    /// <summary>
    /// Entries are matched by name. Each cast must agree with the type GetObjectData wrote: int for
    /// the spawnable key and pool index, uint for the other indices.
    /// </summary>
    public RGD_FloatingItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "SpawnerIndex": spawnerIndex = (uint)entry.Value; break;
                case "UniqueSpawnableIndex": uniqueSpawnableIndex = (int)entry.Value; break;
                case "Position": Position = (SerializableVector3)entry.Value; break;
                case "Rotation": Rotation = (SerializableVector3)entry.Value; break;
                case "FloatingObjectIndex": floatingObjectIndex = (uint)entry.Value; break;
                case "BehaviourIndex": behaviourIndex = (uint)entry.Value; break;
                case "PoolDuplicateIndex": poolDuplicateIndex = (int)entry.Value; break;
            }
        }
    }

    /// <summary>
    /// These names must stay equal to those the constructor reads, or the values load as defaults.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("SpawnerIndex", spawnerIndex);
        info.AddValue("UniqueSpawnableIndex", uniqueSpawnableIndex);
        info.AddValue("Position", Position);
        info.AddValue("Rotation", Rotation);
        info.AddValue("FloatingObjectIndex", floatingObjectIndex);
        info.AddValue("BehaviourIndex", behaviourIndex);
        info.AddValue("PoolDuplicateIndex", poolDuplicateIndex);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        spawnerIndex = 0;
        // -1 marks a spawnable key the save lacked; GetSpawnableFromIndex(-1) returns null unless
        // some spawnable uses -1 as its key.
        uniqueSpawnableIndex = -1;
        Position = new SerializableVector3(Vector3.zero);
        Rotation = new SerializableVector3(Vector3.zero);
        floatingObjectIndex = 0;
        behaviourIndex = 0;
        // -1 likewise marks a pool duplicate index that was not in the save.
        poolDuplicateIndex = -1;
    }
}
