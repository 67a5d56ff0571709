/*
 * Saves a creature's world position, its behaviour's object and behaviour indices, and its
 * entity's ObjectIndex and health. It restores the position and health onto live objects. Values
 * round-trip under fixed names, and SetDefaults supplies any value a save lacks.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of a creature that is a network behaviour with an entity (shark, seagull): its
/// indices, position and health.
/// </summary>
[Serializable]
public class RGD_Entity : RGD
{
    public SerializableVector3 Position;
    public uint objectIndex;
    public uint behaviourIndex;
    public uint entityObjectIndex;
    public float health;

    /// <summary>
    /// The position and two indices come from the behaviour, while the index and health come from
    /// the entity, which is passed separately.
    /// </summary>
    public RGD_Entity(RGDType type, MonoBehaviour_Network behaviour, Network_Entity entity) : base(type)
    {
        Position = new SerializableVector3(behaviour.transform.position);
        objectIndex = behaviour.ObjectIndex;
        behaviourIndex = behaviour.BehaviourIndex;
        entityObjectIndex = entity.ObjectIndex;
        health = entity.stat_health.Value;
    }

    public RGD_Entity(SerializationInfo info, StreamingContext sc) : base(info, sc)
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

    /// <summary>
    /// Moves the behaviour to the saved position, then sets the entity's health. The saved indices
    /// are not applied here.
    /// </summary>
    protected void RestoreEntity(MonoBehaviour_Network behaviour, Network_Entity entity)
    {
        // A null behaviour returns before the entity is read, so neither position nor health is
        // set.
        if (behaviour == null)
        {
            return;
        }

        behaviour.transform.position = Position.Value;
        // This is an exact comparison with the -1 marker. A saved health of 12.5 is applied, while
        // -1, whether from an absent Health entry or saved as that value, keeps the current
        // health.
        if (health != -1f)
        {
            entity.stat_health.Value = health;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // These names must match the cases the constructor switches on.
        info.AddValue("Position", Position);
        info.AddValue("ObjectIndex", objectIndex);
        info.AddValue("BehaviourIndex", behaviourIndex);
        info.AddValue("EntityObjectIndex", entityObjectIndex);
        info.AddValue("Health", health);
    }

    /// <summary>
    /// -1 marks a health that was never read; restore leaves the creature's health alone then.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // A zero position and zero indices are what a save without those names loads with.
        Position = new SerializableVector3(Vector3.zero);
        objectIndex = 0;
        behaviourIndex = 0;
        entityObjectIndex = 0;
        health = -1f;
    }
}
