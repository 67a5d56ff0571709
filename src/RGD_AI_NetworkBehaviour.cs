/*
 * Captures a creature's behaviour kind, its entity's ObjectIndex, its world position and Euler
 * rotation, and its current health. These values are written under fixed names and read back by
 * name, and SetDefaults supplies any value a save lacks.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of a creature: which kind it is, its indices, pose and health.
/// </summary>
[Serializable]
public class RGD_AI_NetworkBehaviour : RGD_NetworkBehaviour
{
    public AI_NetworkBehaviourType behaviourType;
    public uint entityObjectIndex;
    public SerializableVector3 Position;
    public SerializableVector3 Rotation;
    public float health;

    /// <summary>
    /// The pose comes from the behaviour's own transform, while the index and health come from its
    /// networkEntity.
    /// </summary>
    public RGD_AI_NetworkBehaviour(AI_NetworkBehaviour ai) : base(RGDType.AI_NetworkBehaviour, ai)
    {
        behaviourType = ai.behaviourType;
        entityObjectIndex = ai.networkEntity.ObjectIndex;
        Position = new SerializableVector3(ai.transform.position);
        // eulerAngles gives each axis in 0 to 360 degrees, so a rotation of -90 about y is saved
        // as 270.
        Rotation = new SerializableVector3(ai.transform.eulerAngles);
        health = ai.networkEntity.stat_health.Value;
    }

    /// <summary>
    /// Each entry is cast to the type GetObjectData wrote. A value of another type stored under one
    /// of these names throws InvalidCastException.
    /// </summary>
    public RGD_AI_NetworkBehaviour(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "BehaviourType": behaviourType = (AI_NetworkBehaviourType)entry.Value; break;
                case "EntityObjectIndex": entityObjectIndex = (uint)entry.Value; break;
                case "Position": Position = (SerializableVector3)entry.Value; break;
                case "Rotation": Rotation = (SerializableVector3)entry.Value; break;
                case "Health": health = (float)entry.Value; break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // These names must stay equal to the ones the constructor reads, or saved values load as
        // their defaults.
        info.AddValue("BehaviourType", behaviourType);
        info.AddValue("EntityObjectIndex", entityObjectIndex);
        info.AddValue("Position", Position);
        info.AddValue("Rotation", Rotation);
        info.AddValue("Health", health);
    }

    /// <summary>
    /// -1 marks a health that was never read; restore leaves the entity's health alone then.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // A zero kind, index and pose are the values loaded for names the save does not hold.
        behaviourType = default(AI_NetworkBehaviourType);
        entityObjectIndex = 0;
        Position = new SerializableVector3(Vector3.zero);
        Rotation = new SerializableVector3(Vector3.zero);
        health = -1f;
    }
}
