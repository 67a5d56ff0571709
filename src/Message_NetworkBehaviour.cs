using System;

/// <summary>
/// A message for the behaviour with BehaviourIndex on every peer.
/// </summary>
[Serializable]
public class Message_NetworkBehaviour : Message
{
    public uint ObjectIndex;
    public uint BehaviourIndex;

    public Message_NetworkBehaviour(Messages type, MonoBehaviour_Network behaviour) : base(type)
    {
        ObjectIndex = behaviour.ObjectIndex;
        BehaviourIndex = behaviour.BehaviourIndex;
    }
}
