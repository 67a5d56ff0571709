using System;
using UnityEngine;

/// <summary>
/// Where an arrow stopped. parentIndex -1: position is in the world; 0: local to the raft's pivot;
/// otherwise local to the entity with that index.
/// </summary>
[Serializable]
public class Message_Arrow_Hit : Message_NetworkBehaviour
{
    public uint arrowObjectIndex;
    public int parentIndex;
    public SerializableVector3 position;
    public SerializableVector3 rotation;
    public bool hitEntity;

    public Message_Arrow_Hit(Messages type, Network_Player player, Arrow arrow, bool hitEntity) : base(type, player)
    {
        this.hitEntity = hitEntity;
        arrowObjectIndex = arrow.ObjectIndex;
        rotation = new SerializableVector3(-arrow.transform.forward);
        Transform pivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        for (Transform t = arrow.transform.parent; t != null; t = t.parent)
        {
            if (t == pivot)
            {
                parentIndex = 0;
                position = new SerializableVector3(pivot.InverseTransformPoint(arrow.transform.position));
                return;
            }
        }
        parentIndex = -1;
        position = new SerializableVector3(arrow.transform.position);
    }
}
