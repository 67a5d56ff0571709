/*
 * A behaviour message carrying one vector, kept as a SerializableVector3 for the network's binary
 * serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_NetworkBehaviour_Vector3 : Message_NetworkBehaviour
{
    public SerializableVector3 Vector;

    public Message_NetworkBehaviour_Vector3(Messages type, MonoBehaviour_Network behaviour, Vector3 vector) : base(type, behaviour)
    {
        Vector = new SerializableVector3(vector);
    }
}
