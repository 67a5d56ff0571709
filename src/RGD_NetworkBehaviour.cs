/*
 * Saves a network behaviour's object and behaviour indices under fixed names, and on load hands
 * them back to a behaviour through RestoreBehaviour.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of a network behaviour's indices, given back to it on load.
/// </summary>
[Serializable]
public class RGD_NetworkBehaviour : RGD
{
    public uint objectIndex;
    public uint behaviourIndex;

    public RGD_NetworkBehaviour(RGDType type, MonoBehaviour_Network behaviour) : base(type)
    {
        objectIndex = behaviour.ObjectIndex;
        behaviourIndex = behaviour.BehaviourIndex;
    }

    /// <summary>
    /// Entries are matched by name, so unknown names are ignored and missing ones keep the zeros
    /// set in SetDefaults.
    /// </summary>
    public RGD_NetworkBehaviour(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "ObjectIndex": objectIndex = (uint)entry.Value; break;
                case "BehaviourIndex": behaviourIndex = (uint)entry.Value; break;
            }
        }
    }

    public void RestoreBehaviour(MonoBehaviour_Network behaviour)
    {
        if (behaviour == null)
        {
            return;
        }

        // The indices are written before the behaviour is passed to AddBehaviour, so it already
        // carries the saved values when it is registered.
        behaviour.ObjectIndex = objectIndex;
        behaviour.BehaviourIndex = behaviourIndex;
        NetworkUpdateManager.AddBehaviour(behaviour);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("ObjectIndex", objectIndex);
        info.AddValue("BehaviourIndex", behaviourIndex);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        objectIndex = 0;
        behaviourIndex = 0;
    }
}
