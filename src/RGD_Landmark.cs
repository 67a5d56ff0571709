/*
 * Saves and restores the state of one landmark: its index, one record per item, and one record per
 * LandmarkEntitySpawner found under it. The data goes out through GetObjectData and comes back
 * through the SerializationInfo constructor, and both use the same string keys. SetDefaults is
 * tagged OnDeserializing and fills in -1 and null defaults. RestoreLandmark applies a record to a
 * live Landmark. It finds each item by its local position. On non-hosts it adopts the saved
 * network index and starts tracking the item. It then reapplies the item's active state and trims
 * its yield. Only the host copies spawner object indices back, matching spawners by spawnerIndex.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class RGD_Landmark : SerializableBehaviour
{
    public int uniqueLandmarkIndex;
    public RGD_LandmarkItem[] rgdLandmarkItems;
    public RGD_LandmarkSpawner[] rgdLandmarkSpawners;

    public RGD_Landmark(Landmark landmark)
    {
        uniqueLandmarkIndex = (int)landmark.uniqueLandmarkIndex;

        var landmarkItems = new System.Collections.Generic.List<RGD_LandmarkItem>();
        // Each item becomes its own RGD_LandmarkItem. The owning landmark is passed along with the
        // item.
        foreach (var item in landmark.items)
        {
            landmarkItems.Add(new RGD_LandmarkItem(item, landmark));
        }

        rgdLandmarkItems = landmarkItems.ToArray();


        // Spawners are searched for anywhere under the landmark. If there are none,
        // rgdLandmarkSpawners stays null, and RestoreLandmark then skips the spawner step.
        var landMarkSpawner = landmark.GetComponentsInChildren<LandmarkEntitySpawner>();
        if (landMarkSpawner.Length > 0)
        {
            rgdLandmarkSpawners = new RGD_LandmarkSpawner[landMarkSpawner.Length];
            for (int i = 0; i < landMarkSpawner.Length; i++)
            {
                rgdLandmarkSpawners[i] = new RGD_LandmarkSpawner(landMarkSpawner[i]);
            }
        }
        
    }

    /// <summary>
    /// Entries are matched by key name and unknown names are ignored. A key missing from the stream
    /// leaves its field untouched. The direct casts throw if a stored value has a different type.
    /// </summary>
    public RGD_Landmark(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry current = enumerator.Current;
            string name = current.Name;
            if (name == "UniqueLandmarkIndex")
            {
                uniqueLandmarkIndex = (int)current.Value;
            }
            else if (name == "LandmarkItems")
            {
                rgdLandmarkItems = (RGD_LandmarkItem[])current.Value;
            }
            else if (name == "RGDLandmarkSpawners")
            {
                rgdLandmarkSpawners = (RGD_LandmarkSpawner[])current.Value;
            }
        }
    }

    /// <summary>
    /// A null landmark only logs an error. A null item record or a missing LocalPosition skips just
    /// that entry, so the other items are still restored.
    /// </summary>
    public virtual void RestoreLandmark(Landmark landmark, bool isHost)
    {
        if (landmark == null)
        {
            Debug.LogError($"NULL, Tried to restore a landmark which was NULL");
            return;
        }

        if (rgdLandmarkItems != null)
        {
            for (int i = 0; i < rgdLandmarkItems.Length; i++)
            {
                RGD_LandmarkItem rgdLandmarkItem = rgdLandmarkItems[i];

                if (rgdLandmarkItem == null)
                {
                    Debug.LogError($"NULL, Tried to find landmark item on landmark {landmark.uniqueLandmarkIndex}");
                    continue;
                }

                if (rgdLandmarkItem.LocalPosition == null)
                {
                    Debug.LogError($"NULL, RGDLandmarkItem localpos is null {landmark.uniqueLandmarkIndex}");
                    continue;
                }

                // Saved items are tied to live items only through their local position. If no live
                // item matches, the record is skipped without any log.
                PickupItem item = landmark.GetLandmarkItemByLocalPosition(rgdLandmarkItem.LocalPosition.Value);

                if (item == null)
                {
                    continue;
                }

                // A non-host takes the saved network object index before registering with
                // PickupObjectManager, so it tracks the pickup under that index.
                if (!isHost)
                {
                    item.networkID.ObjectIndex = rgdLandmarkItem.index;
                    PickupObjectManager.StartTrackingPickup(item.networkID);
                }

                item.gameObject.SetActive(rgdLandmarkItem.active);

                
                // This loop only removes entries from the end and never adds any. For example, 5
                // yield entries with a saved yieldCount of 2 lose their last 3. A saved count of 7
                // leaves all 5.
                while (item.yield.Count > rgdLandmarkItem.yieldCount)
                {
                    item.yield.RemoveAt(item.yield.Count - 1);
                }
            }
        }

        if (isHost && rgdLandmarkSpawners != null)
        {
            LandmarkEntitySpawner[] componentsInChildren = landmark.GetComponentsInChildren<LandmarkEntitySpawner>();
            if (componentsInChildren != null)
            {
                for (int j = 0; j < rgdLandmarkSpawners.Length; j++)
                {
                    RGD_LandmarkSpawner rgd_landmarkSpawner = rgdLandmarkSpawners[j];

                    if (rgd_landmarkSpawner == null)
                    {
                        continue;
                    }

                    // Every live spawner is checked against each saved one. If several live
                    // spawners share a spawnerIndex, all of them get the same object index.
                    for (int k = 0; k < componentsInChildren.Length; k++)
                    {
                        LandmarkEntitySpawner landmarkEntitySpawner = componentsInChildren[k];

                        if (landmarkEntitySpawner == null)
                        {
                            continue;
                        }
                        
                        if (landmarkEntitySpawner.spawnerIndex == rgd_landmarkSpawner.spawnerIndex)
                        {
                            landmarkEntitySpawner.ObjectIndex = rgd_landmarkSpawner.spawnerObjectIndex;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// These keys must match the names tested in the deserialization constructor, or the values are
    /// silently dropped on load.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("UniqueLandmarkIndex", uniqueLandmarkIndex);
        info.AddValue("LandmarkItems", rgdLandmarkItems);
        info.AddValue("RGDLandmarkSpawners", rgdLandmarkSpawners);
    }


    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        uniqueLandmarkIndex = -1;
        rgdLandmarkItems = null;
        rgdLandmarkSpawners = null;
    }
}
