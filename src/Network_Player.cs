/*
 * Every player object registers itself in the network's remoteUsers under its steamID, and the
 * local one also becomes the registered Network_Player and PlayerInventory. The local player
 * queues an update each network tick and sends it to the other users. Remote copies apply Update
 * messages to their controller. When a remote player appears on the host, the host sends that
 * joiner a create message for each indexed behaviour, then gives the joiner fresh indices and
 * announces them. Message_Player_Create carries the steam id that lets each peer bind those
 * indices to its own copy.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// A player of the session on this peer: the local player, or the copy of a remote one that
/// follows the updates its owner sends each network tick.
/// </summary>
public class Network_Player : MonoBehaviour_NetworkTick
{
    public CSteamID steamID;
    public Transform playerPivot;
    public Behaviour flightCamera;
    public Animator cameraBobAnimator;

    public bool IsLocalPlayer => steamID == SteamUser.GetSteamID();
    public Dravelin_Network Network => ComponentManager<Dravelin_Network>.Value;
    public Player PlayerScript => GetComponent<Player>();
    public PlayerStats Stats => GetComponent<PlayerStats>();
    public PersonController Controller => GetComponent<PersonController>();
    public PlayerInventory Inventory => GetComponent<PlayerInventory>();
    public BlockCreator BlockCreator => GetComponent<BlockCreator>();
    public PlantManager PlantManager => GetComponent<PlantManager>();
    public PlayerAnimator Animator => GetComponent<PlayerAnimator>();
    public BedComponent BedComponent => GetComponent<BedComponent>();
    public PlayerNetworkManager PlayerNetworkManager => GetComponent<PlayerNetworkManager>();
    public RessurectComponent RessurectComponent => GetComponent<RessurectComponent>();
    public Camera Camera => GetComponentInChildren<Camera>(true);
    public Transform CameraTransform => Camera.transform;

    private void Awake()
    {
        // The key is steamID as it stands at Awake; changing steamID later does not move the
        // entry.
        Network.remoteUsers[steamID] = this;
        if (IsLocalPlayer)
        {
            ComponentManager<Network_Player>.Value = this;
            ComponentManager<PlayerInventory>.Value = Inventory;
        }
    }

    private void Start()
    {
        if (!IsLocalPlayer)
        {
            // Seeds a remote copy's network position with where it spawned.
            Controller.SetNetworkPosition(transform.position);
        }
        // A player who joins gets the world from the host, the host's own behaviours first: the
        // others' create messages go through them. Then every player hears of the joiner's indices.
        if (!IsLocalPlayer && Dravelin_Network.IsHost)
        {
            // Network_Host and Network_Host_Entities go first; the other peers' create messages
            // are routed through them, so the joiner must bind them before anything else.
            List<MonoBehaviour_Network> behaviours = new List<MonoBehaviour_Network> { ComponentManager<Network_Host>.Value, ComponentManager<Network_Host_Entities>.Value };
            // Indices run from 1 to the current counter inclusive. Freed indices give null and are
            // skipped, and so are the two host behaviours already in the list.
            for (uint i = 1; i <= NetworkUpdateManager.GetCurrentBehaviourIndex(); i++)
            {
                MonoBehaviour_Network behaviour = NetworkUpdateManager.GetBehaviourFromIndex(i);
                if (behaviour != null && !behaviours.Contains(behaviour)) behaviours.Add(behaviour);
            }
            foreach (MonoBehaviour_Network behaviour in behaviours)
            {
                // Each behaviour queues its create message and then sends its queue only to the
                // joiner, which empties the queue.
                behaviour.Serialize_Create();
                behaviour.SendMessages(steamID);
            }
            // This runs on the host's copy of the joiner: the copy gets fresh indices, and
            // SetIndexRemotePlayer announces them to every player.
            SetIndexLocalPlayer();
        }
    }

    private void Update()
    {
        if (IsLocalPlayer)
        {
            // Only the local player sends updates; remote copies only receive them.
            UpdateNetworkTick();
        }
    }

    private void OnDestroy()
    {
        Network_Player player;
        // The entry is removed only if it is still this object, so a newer player registered under
        // the same id stays.
        if (Network != null && Network.remoteUsers.TryGetValue(steamID, out player) && ReferenceEquals(player, this))
        {
            Network.remoteUsers.Remove(steamID);
        }
    }

    public void SetIndexLocalPlayer()
    {
        // Draws a fresh object index and behaviour index for this player.
        SetIndexRemotePlayer(SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
    }

    public void SetIndexRemotePlayer(uint objectIndex, uint behaviourIndex)
    {
        ObjectIndex = objectIndex;
        BehaviourIndex = behaviourIndex;
        NetworkUpdateManager.AddBehaviour(this);
        // Stats is taken out under its old ObjectIndex and added back after the index changes, so
        // it is not left listed under the old value.
        Network_Host_Entities.RemoveNetworkEntity(Stats);
        Stats.ObjectIndex = objectIndex;
        Network_Host_Entities.AddNetworkEntity(Stats);
        if (Dravelin_Network.IsHost)
        {
            // The host queues this player's create message and sends it to every other user, so
            // each peer can bind its copy to the new indices.
            Serialize_Create();
            SendMessagesToOthers();
        }
    }

    /// <summary>
    /// Puts the player's feet on the ground just below, if there is any.
    /// </summary>
    public void SetToValidSpawnPoint()
    {
        RaycastHit hit;
        // The ray starts half a controller height above the pivot and runs three half heights
        // down. With a height of 2 it starts 1 above and reaches 2 below. On a hit the pivot lands
        // 1.01 above the ground, which puts the feet just clear of it.
        float halfHeight = Controller.controller.height / 2f;
        if (Physics.Raycast(transform.position + Vector3.up * halfHeight, Vector3.down, out hit, halfHeight * 3f, LayerMasks.MASK_GroundMask))
        {
            transform.position = hit.point + Vector3.up * (halfHeight + 0.01f);
        }
    }

    public void SendP2P(Message message, EP2PSend sendType, NetworkChannel channel)
    {
        // A player's own messages all go to the host, which relays any it accepts.
        Network.SendP2P(Network.HostID, message, sendType, channel);
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_Player_Create(Messages.Player_Create, this));
    }

    public override void Serialize_Update()
    {
        AddMessage(new Message_Player_Update(Messages.Update, this));
        // Cleared once captured, so a landing goes out in only one update.
        Controller.justLanded = false;
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Player_Create:
                // The player adopts the host's indices; the message is not relayed.
                SetIndexRemotePlayer(msg.ObjectIndex, msg.BehaviourIndex);
                return false;
            case Messages.Update:
                // An update aimed at the local player is ignored and not relayed; any other update
                // moves the remote copy and is relayed by the host.
                if (IsLocalPlayer) return false;
                Controller.SetNetworkProperties(msg as Message_Player_Update);
                return true;
            case Messages.Arrow_Hit:
                Message_Arrow_Hit hitMsg = msg as Message_Arrow_Hit;
                // Every Arrow in the scene with the matching ObjectIndex handles the hit, and the
                // message is then passed on.
                foreach (Arrow arrow in FindObjectsOfType<Arrow>())
                {
                    if (arrow.ObjectIndex == hitMsg.arrowObjectIndex)
                    {
                        arrow.HandleHit(hitMsg);
                    }
                }
                return true;
        }
        return false;
    }
}

/// <summary>
/// Announces a player's indices together with its steam id, so each peer can find the matching
/// player in remoteUsers.
/// </summary>
[Serializable]
public class Message_Player_Create : Message_NetworkBehaviour
{
    public CSteamID steamID;

    public Message_Player_Create(Messages type, Network_Player player) : base(type, player)
    {
        steamID = player.steamID;
    }
}
