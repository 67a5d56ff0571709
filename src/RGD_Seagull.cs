using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of a seagull: its indices, position and health.
/// </summary>
[Serializable]
public class RGD_Seagull : RGD
{
    public SerializableVector3 Position;
    public uint objectIndex;
    public uint behaviourIndex;
    public uint entityObjectIndex;
    public float health;

    public RGD_Seagull(Seagull seagull) : base(RGDType.Entity_Seagull)
    {
        Position = new SerializableVector3(seagull.transform.position);
        objectIndex = seagull.ObjectIndex;
        behaviourIndex = seagull.BehaviourIndex;
        entityObjectIndex = seagull.entityComponent.ObjectIndex;
        health = seagull.entityComponent.stat_health.Value;
    }

    public RGD_Seagull(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "Position": Position = (SerializableVector3)entry.Value; break;
                case "ObjectIndex": objectIndex = (uint)entry.Value; break;
                case "BehaviourIndex": behaviourIndex = (uint)entry.Value; break;
                case "EntityObjectIndex": entityObjectIndex = (uint)entry.Value; break;
                case "Health": health = (float)entry.Value; break;
            }
        }
    }

    public void RestoreSeagull(Seagull seagull)
    {
        if (seagull == null)
        {
            return;
        }

        seagull.transform.position = Position.Value;
        if (health != -1f)
        {
            seagull.entityComponent.stat_health.Value = health;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Position", Position);
        info.AddValue("ObjectIndex", objectIndex);
        info.AddValue("BehaviourIndex", behaviourIndex);
        info.AddValue("EntityObjectIndex", entityObjectIndex);
        info.AddValue("Health", health);
    }

    /// <summary>
    /// -1 marks a health that was never read; restore leaves the seagull's health alone then.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        Position = new SerializableVector3(Vector3.zero);
        objectIndex = 0;
        behaviourIndex = 0;
        entityObjectIndex = 0;
        health = -1f;
    }
}
