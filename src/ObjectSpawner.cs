/*
 * Creates floating pickups from a list of prefab entries, each keyed by its own index, and keeps
 * every item it creates. SpawnItem stamps the new item with the caller's network indices, this
 * spawner's UniqueIndex and the entry's key. It then registers the item with NetworkUpdateManager
 * and PickupObjectManager, and adds it to spawnedObjects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns floating items from its spawnables and keeps those it spawned.
/// </summary>
public class ObjectSpawner : MonoBehaviour
{
    public uint UniqueIndex;
    public List<SpawnableFloatingObject> spawnables = new List<SpawnableFloatingObject>();
    public List<PickupItem_Networked> spawnedObjects = new List<PickupItem_Networked>();

    public SpawnableFloatingObject GetSpawnableFromIndex(int uniqueSpawnableIndex)
    {
        // Returns the first entry with that key, or null when no entry has it.
        return spawnables.Find(s => s.uniqueSpawnableIndex == uniqueSpawnableIndex);
    }

    public PickupItem_Networked SpawnItem(Vector3 position, Vector3 eulerAngles, SpawnableFloatingObject spawnable, uint objectIndex, uint behaviourIndex, int poolDuplicateIndex)
    {
        PickupItem_Networked item = Instantiate(spawnable.prefab, position, Quaternion.Euler(eulerAngles));
        item.ObjectIndex = objectIndex;
        item.BehaviourIndex = behaviourIndex;
        item.spawnerIndex = UniqueIndex;
        item.spawnableIndex = spawnable.uniqueSpawnableIndex;
        item.poolDuplicateIndex = poolDuplicateIndex;
        // The indices are stamped first, because PickupObjectManager keys its map by ObjectIndex.
        NetworkUpdateManager.AddBehaviour(item);
        PickupObjectManager.StartTrackingPickup(item);
        spawnedObjects.Add(item);
        return item;
    }
}

[System.Serializable]
public class SpawnableFloatingObject
{
    public int uniqueSpawnableIndex;
    public PickupItem_Networked prefab;
}
