using System.Collections.Generic;
using Steamworks;

/// <summary>
/// A behaviour with the same indices on every peer. Messages it adds are queued until they are
/// sent: each network tick, or to a player who joins.
/// </summary>
public class MonoBehaviour_Network : MonoBehaviour_ID
{
    public uint ObjectIndex;
    public uint BehaviourIndex;

    private readonly List<Message> messages = new List<Message>();

    public void AddMessage(Message message)
    {
        messages.Add(message);
    }

    public void SendMessages(CSteamID steamID)
    {
        Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
        foreach (Message message in messages)
        {
            network.SendP2P(steamID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        messages.Clear();
    }

    protected void SendMessagesToOthers()
    {
        Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
        foreach (Message message in messages)
        {
            network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        messages.Clear();
    }

    public virtual void Serialize_Create()
    {
    }

    public virtual void Serialize_Update()
    {
    }

    /// <summary>
    /// Returns true when the host should pass the message on to the other players.
    /// </summary>
    public virtual bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        return false;
    }
}
