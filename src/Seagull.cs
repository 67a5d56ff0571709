/*
 * Saves a seagull as an RGD_Seagull, and describes the seagull's creation for the network through
 * Message_Seagull_Create.
 */
using System;
using UnityEngine;

public class Seagull : MonoBehaviour_Network
{
    public Network_Entity entityComponent;
    public PickupItem pickupItem;

    public override RGD Serialize_Save()
    {
        return new RGD_Seagull(this);
    }
}

[Serializable]
public class Message_Seagull_Create : Message_NetworkBehaviour
{
    /// <summary>
    /// The position travels as three floats, and Position rebuilds it into a Vector3.
    /// </summary>
    private float xPos, yPos, zPos;
    public uint seagullEntityObjectIndex;
    public uint seagullObjectIndex;
    public uint seagullBehaviourIndex;

    public Message_Seagull_Create(Messages type, MonoBehaviour_Network behaviour, Seagull seagull) : base(type, behaviour)
    {
        Vector3 position = seagull.transform.position;
        xPos = position.x;
        yPos = position.y;
        zPos = position.z;
        // These carry the entity component's object index and the seagull's own object and
        // behaviour indices, as they are on the sender.
        seagullEntityObjectIndex = seagull.entityComponent.ObjectIndex;
        seagullObjectIndex = seagull.ObjectIndex;
        seagullBehaviourIndex = seagull.BehaviourIndex;
    }

    public Vector3 Position
    {
        get { return new Vector3(xPos, yPos, zPos); }
    }
}
