/*
 * Saves a player's position, yaw, four stats, death flag, inventory, network indices, the world
 * manager's shift counter and offset from the raft, then applies them to a Network_Player.
 * RestorePlayer first lets the host assign network indices. It then picks a position along one of
 * three paths: parented to the raft, shift counters differing, or plain world position. After that
 * it sets rotation, stats and inventory, and schedules death last. SetDefaults supplies sentinels
 * for values missing from a save: -1 for the stats and indices, and positiveInfinity for Position
 * and RaftOffset. RestorePlayer checks for these before applying anything.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class RGD_Player : SerializableBehaviour
{
    public SerializableVector3 Position;
    public SerializableVector3 RaftOffset;
    public float rotY;
    public float hunger;
    public float thirst;
    public float health;
    public float oxygen;
    public bool dead;
    public RGD_PlayerInventory rgdInventory;
    public int objectIndex;
    public int behaviourIndex;
    public bool parentedToRaft;
    public int shiftCount;

    public RGD_Player(Network_Player player)
    {
        // When the player rides the raft, Position holds the local position relative to its
        // parent. Otherwise it holds the world position.
        parentedToRaft = player.Controller.HasRaftAsParent;
        if (parentedToRaft)
        {
            Position = new SerializableVector3(player.transform.localPosition);
        }
        else
        {
            Position = new SerializableVector3(player.transform.position);
        }

        rotY = player.transform.localEulerAngles.y;
        hunger = player.Stats.stat_hunger.Value;
        thirst = player.Stats.stat_thirst.Value;
        health = player.Stats.stat_health.Value;
        oxygen = player.Stats.stat_oxygen.Value;
        objectIndex = (int)player.ObjectIndex;
        behaviourIndex = (int)player.BehaviourIndex;
        dead = player.PlayerScript.IsDead;
        rgdInventory = new RGD_PlayerInventory(player.Inventory);
        shiftCount = ComponentManager<Network_Host>.Value.worldManager.shiftCounter;
        // This is a world-space difference to the raft's position. RestorePlayer uses it when the
        // saved shiftCount differs from the world manager's.
        RaftOffset = new SerializableVector3(player.transform.position-ComponentManager<Raft>.Value.transform.position);
    }

    /// <summary>
    /// Each key is matched by name. A key that is absent keeps its default sentinel, for example
    /// health -1 or Position at positiveInfinity.
    /// </summary>
    public RGD_Player(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry current = enumerator.Current;
            string name = current.Name;
            if (name == "Position")
            {
                Position = (SerializableVector3)current.Value;
            }
            else if (name == "RotY")
            {
                rotY = (float)current.Value;
            }
            else if (name == "ParentedToRaft")
            {
                parentedToRaft = (bool)current.Value;
            }
            else if (name == "Hunger")
            {
                hunger = (float)current.Value;
            }
            else if (name == "Thirst")
            {
                thirst = (float)current.Value;
            }
            else if (name == "Health")
            {
                health = (float)current.Value;
            }
            else if (name == "Oxygen")
            {
                oxygen = (float)current.Value;
            }
            else if (name == "Dead")
            {
                dead = (bool)current.Value;
            }
            else if (name == "Inventory")
            {
                rgdInventory = (RGD_PlayerInventory)current.Value;
            }
            else if (name == "ObjectIndex")
            {
                objectIndex = (int)current.Value;
            }
            else if (name == "BehaviourIndex")
            {
                behaviourIndex = (int)current.Value;
            }
            else if (name == "ShiftCount")
            {
                shiftCount = (int)current.Value;
            }else if (name == "RaftOffset")
            {
                RaftOffset = (SerializableVector3)current.Value;
            }
        }
    }

    public void RestorePlayer(Network_Player player)
    {
        if (Dravelin_Network.IsHost)
        {
            // Only positive saved indices go to SetIndexRemotePlayer. The -1 default, or 0, sends
            // the player down the local-player path instead.
            if (objectIndex > 0 && behaviourIndex > 0)
            {
                player.SetIndexRemotePlayer((uint)objectIndex, (uint)behaviourIndex);
            }
            else
            {
                player.SetIndexLocalPlayer();
            }
        }
        GameObject bedRespawnPoint = GameObject.FindWithTag("RespawnPointBed");
        if (parentedToRaft)
        {
            player.transform.SetParent(GameManager.Singleton.lockedPivot);
            // An infinite Position means the save had no position. The player then goes to the bed
            // respawn point in world space if one is tagged, or else to (0, 1.5, 0) local to
            // lockedPivot.
            if (Position.Value.Equals(Vector3.positiveInfinity))
            {
                if (bedRespawnPoint != null)
                {
                    player.transform.position = bedRespawnPoint.transform.position;
                }
                else
                {
                    player.transform.localPosition = new Vector3(0f, 1.5f, 0f);
                }
            }
            else
            {
                player.transform.localPosition = Position.Value;
            }
        }
        else
        {
            player.transform.SetParent(null);

            WorldManager worldMgr = ComponentManager<Network_Host>.Value.worldManager;
            // When the counters differ, the saved absolute Position is not used. The world
            // manager's shiftCounter is set to the received value, and the player is placed
            // relative to the raft instead.
            if (shiftCount != worldMgr.recievedShiftCount)
            {
                worldMgr.shiftCounter = worldMgr.recievedShiftCount;

                if(RaftOffset.Value.Equals(Vector3.positiveInfinity))
                {
                    if (bedRespawnPoint != null)
                    {
                        player.transform.position = bedRespawnPoint.transform.position;
                    }
                    else
                    {
                        // With no bed point, the player is reparented to lockedPivot so that the
                        // local (0, 1.5, 0) fallback is measured from it.
                        player.transform.SetParent(GameManager.Singleton.lockedPivot);
                        player.transform.localPosition = new Vector3(0f, 1.5f, 0f);
                    }
                }
                else
                {
                    // For example, with the raft at (100, 0, 50) and an offset of (2, 1, -3), the
                    // player lands at (102, 1, 47).
                    player.transform.position = ComponentManager<Raft>.Value.transform.position + RaftOffset.Value;
                }
            }
            else
            {
                player.transform.position = Position.Value;
            }
        }
        // Only yaw is saved, so pitch and roll are reset to zero.
        player.transform.localEulerAngles = new Vector3(0f, rotY, 0f);
        if (player.IsLocalPlayer)
        {
            // For the local player, SetToValidSpawnPoint runs after the position is set and may
            // move the player from it.
            player.SetToValidSpawnPoint();
        }

        // -1 is the "not saved" sentinel. A stat really saved as exactly -1 is also skipped.
        if (hunger != -1f)
        {
            player.Stats.stat_hunger.Value = hunger;
        }

        if (thirst != -1f)
        {
            player.Stats.stat_thirst.Value = thirst;
        }

        if (health != -1f)
        {
            player.Stats.stat_health.Value = health;
        }

        if (oxygen != -1f)
        {
            player.Stats.stat_oxygen.Value = oxygen;
        }

        if (rgdInventory != null)
        {
            rgdInventory.RestoreInventory(player.Inventory);
        }
        if (dead)
        {
            // Death is applied last, after stats and inventory, through KillLater with a 2-second
            // delay and respawn enabled.
            player.StartCoroutine(player.PlayerScript.KillLater(2f, instant: true, respawn: true));
        }
    }

    /// <summary>
    /// Each key here must match a name tested in the deserialization constructor. A mismatch is
    /// lost silently on load.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Position", Position);
        info.AddValue("RotY", rotY);
        info.AddValue("ParentedToRaft", parentedToRaft);
        info.AddValue("Hunger", hunger);
        info.AddValue("Thirst", thirst);
        info.AddValue("Health", health);
        info.AddValue("Oxygen", oxygen);
        info.AddValue("Dead", dead);
        info.AddValue("Inventory", rgdInventory);
        info.AddValue("ObjectIndex", objectIndex);
        info.AddValue("BehaviourIndex", behaviourIndex);
        info.AddValue("ShiftCount", shiftCount);
        info.AddValue("RaftOffset", RaftOffset);
    }


    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        Position = new SerializableVector3(Vector3.positiveInfinity);
        RaftOffset = new SerializableVector3(Vector3.positiveInfinity);
        rotY = 0f;
        parentedToRaft = false;
        hunger = -1f;
        thirst = -1f;
        health = -1f;
        oxygen = -1f;
        dead = false;
        rgdInventory = null;
        objectIndex = -1;
        behaviourIndex = -1;
        shiftCount = -1;
    }
}
