/*
 * Each frame, Update reads every Steam P2P packet waiting on the game channel, turns it back into
 * a Message with BinaryFormatter and hands it to HandleMessage. A Save message starts a save. A
 * behaviour message goes to the behaviour that NetworkUpdateManager holds under its
 * BehaviourIndex; if there is none, a host-creation or player-create message binds a local object
 * to the host's indices first. Outgoing messages are serialized the same way and sent either to
 * one peer or to every entry in remoteUsers except the local id. A scene change clears the index
 * registry and the late-world callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The session: every player by steam id, the local one included, and the host. Messages go out
/// through Steam's P2P packets and come in each frame to the behaviour with their index.
/// </summary>
public class Dravelin_Network : MonoBehaviour, SceneEventInterface
{
    /// <summary>
    /// GameManager invokes this after restoring a received world, and it is set back to null when a
    /// scene change starts.
    /// </summary>
    public static Action OnWorldReceivedLate;

    public Dictionary<CSteamID, Network_Player> remoteUsers = new Dictionary<CSteamID, Network_Player>();
    /// <summary>
    /// Awake sets this to the local id, so a peer counts itself as host until the field is
    /// reassigned.
    /// </summary>
    public CSteamID HostID;
    [HideInInspector] public Network_Host hostNetwork;
    public string gameSceneName = "Game";

    public static bool IsHost
    {
        get
        {
            Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
            return network != null && network.HostID == SteamUser.GetSteamID();
        }
    }

    public static bool InLobbyScene
    {
        get
        {
            Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
            // True when there is no network object or the active scene's name differs from
            // gameSceneName.
            return network == null || SceneManager.GetActiveScene().name != network.gameSceneName;
        }
    }

    private void Awake()
    {
        ComponentManager<Dravelin_Network>.Value = this;
        HostID = SteamUser.GetSteamID();
        DontDestroyOnLoadManager.AddGameObject(gameObject);
    }

    private void Update()
    {
        uint size;
        // The loop empties the queue in one frame; a failed read ends it so a bad packet cannot
        // make it spin.
        while (SteamNetworking.IsP2PPacketAvailable(out size, (int)NetworkChannel.Channel_Game))
        {
            byte[] data = new byte[size];
            CSteamID remoteID;
            if (!SteamNetworking.ReadP2PPacket(data, size, out size, out remoteID, (int)NetworkChannel.Channel_Game))
            {
                break;
            }
            // The sender used BinaryFormatter in SendP2P, so both sides must share the same
            // Message types.
            Message msg = (Message)new BinaryFormatter().Deserialize(new MemoryStream(data));
            HandleMessage(msg, remoteID);
        }
    }

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.SceneChange_Start)
        {
            NetworkUpdateManager.Clear();
            // Dropping the callback keeps handlers from the old scene from running when the next
            // world arrives.
            OnWorldReceivedLate = null;
        }
    }

    public Network_Player GetLocalPlayer()
    {
        Network_Player player;
        // Network_Player.Awake registers every player, the local one too, so the local player is
        // found under the local steam id; this gives null if none is registered yet.
        remoteUsers.TryGetValue(SteamUser.GetSteamID(), out player);
        return player;
    }

    public void RPC(Message message, Target target, EP2PSend sendType, NetworkChannel channel)
    {
        // The keys are copied first, so a player added to or removed from remoteUsers during
        // sending does not break the enumeration.
        foreach (CSteamID steamID in new List<CSteamID>(remoteUsers.Keys))
        {
            if (steamID != SteamUser.GetSteamID())
            {
                SendP2P(steamID, message, sendType, channel);
            }
        }
    }

    public void SendP2P(CSteamID steamID, Message message, EP2PSend sendType, NetworkChannel channel)
    {
        MemoryStream stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, message);
        byte[] data = stream.ToArray();
        SteamNetworking.SendP2PPacket(steamID, data, (uint)data.Length, sendType, (int)channel);
    }

    private void HandleMessage(Message msg, CSteamID remoteID)
    {
        Message_NetworkBehaviour behaviourMsg = msg as Message_NetworkBehaviour;
        if (behaviourMsg == null)
        {
            // Of the plain messages, only Save is acted on; any other type is dropped.
            if (msg.type == Messages.Save)
            {
                ComponentManager<SaveAndLoad>.Value.SaveGame(IsHost);
            }
            return;
        }

        MonoBehaviour_Network behaviour = NetworkUpdateManager.GetBehaviourFromIndex(behaviourMsg.BehaviourIndex);
        if (behaviour == null)
        {
            // An unknown index may be the first message about a host behaviour or a player, which
            // is bound here.
            behaviour = RegisterHostBehaviour(behaviourMsg);
        }
        if (behaviour == null)
        {
            Debug.LogWarning("No behaviour with index " + behaviourMsg.BehaviourIndex + " for " + msg.type);
            return;
        }
        // A client's request that the host accepts goes on to the other players.
        if (behaviour.Deserialize(behaviourMsg, remoteID) && IsHost && remoteID != SteamUser.GetSteamID())
        {
            RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// The host's world behaviours are the first a joining player hears of; they, and the players,
    /// take the host's indices.
    /// </summary>
    private MonoBehaviour_Network RegisterHostBehaviour(Message_NetworkBehaviour msg)
    {
        MonoBehaviour_Network behaviour = null;
        if (msg.type == Messages.CreateHostNetwork)
        {
            behaviour = ComponentManager<Network_Host>.Value;
        }
        else if (msg.type == Messages.CreateHostNetworkEntities)
        {
            behaviour = ComponentManager<Network_Host_Entities>.Value;
        }
        else if (msg.type == Messages.Player_Create)
        {
            Network_Player player;
            // The create message carries the player's steam id; a player not yet in remoteUsers
            // leaves behaviour null, and HandleMessage then logs a warning.
            remoteUsers.TryGetValue(((Message_Player_Create)msg).steamID, out player);
            behaviour = player;
        }
        if (behaviour != null)
        {
            // Taking the sender's indices makes later messages with the same BehaviourIndex reach
            // this object.
            behaviour.ObjectIndex = msg.ObjectIndex;
            behaviour.BehaviourIndex = msg.BehaviourIndex;
            NetworkUpdateManager.AddBehaviour(behaviour);
        }
        return behaviour;
    }
}
