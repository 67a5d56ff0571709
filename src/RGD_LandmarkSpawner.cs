/*
 * Holds a spawner's spawnerIndex together with its network ObjectIndex for saving.
 * RGD_Landmark.RestoreLandmark uses spawnerIndex to find the live spawner and writes
 * spawnerObjectIndex back to it. Both values are read through Helper.ObjToValue<uint> rather than
 * a direct cast.
 */
using System;
using System.Runtime.Serialization;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class RGD_LandmarkSpawner : SerializableBehaviour
{
    public uint spawnerIndex;
    public uint spawnerObjectIndex;

    public RGD_LandmarkSpawner(LandmarkEntitySpawner spawner)
    {
        spawnerIndex = spawner.spawnerIndex;
        spawnerObjectIndex = spawner.ObjectIndex;
    }


    /// <summary>
    /// Entries are matched by key. Unknown keys are skipped, and a missing key leaves that field
    /// untouched.
    /// </summary>
    public RGD_LandmarkSpawner(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry current = enumerator.Current;
            string name = current.Name;
            if (name == "SpawnerIndex")
            {
                spawnerIndex = Helper.ObjToValue<uint>(current.Value);
            }
            else if (name == "SpawnerObjectIndex")
            {
                spawnerObjectIndex = Helper.ObjToValue<uint>(current.Value);
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("SpawnerIndex", spawnerIndex);
        info.AddValue("SpawnerObjectIndex", spawnerObjectIndex);
    }


    /// <summary>
    /// Zero is the default for both indices. A stream that lacks them therefore yields spawnerIndex
    /// 0, which can match a live spawner whose index is 0.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        spawnerIndex = 0;
        spawnerObjectIndex = 0;
    }

}
