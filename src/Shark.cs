/*
 * Both the save and the creation message wrap an RGD_Shark, so a shark sent to others carries the
 * same record as a saved one.
 */
using System;
using UnityEngine;

public class Shark : MonoBehaviour_Network
{
    public Network_Entity entityComponent;

    public override RGD Serialize_Save()
    {
        return new RGD_Shark(this);
    }
}

[Serializable]
public class Message_Shark_Create : Message_NetworkBehaviour
{
    public RGD_Shark rgdShark;

    public Message_Shark_Create(Messages type, MonoBehaviour_Network behaviour, Shark shark) : base(type, behaviour)
    {
        rgdShark = new RGD_Shark(shark);
    }
}
