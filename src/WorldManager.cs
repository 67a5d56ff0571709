using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// Counts the days and keeps the world near the origin: when the raft drifts shiftDistance away,
/// the host moves the world back by the raft's offset and tells the others.
/// </summary>
public class WorldManager : MonoBehaviour
{
    public static int DayCounter = 1;
    public static List<Landmark> AllLandmarks = new List<Landmark>();
    public static Action<Vector3> OnWorldOriginShiftEvent;

    public int shiftCounter;
    public int recievedShiftCount;
    public RecieverInfo recieverInfo = new RecieverInfo();
    [SerializeField] private float shiftDistance = 2000f;

    private float previousTimeOfDay;

    private void Awake()
    {
        DayCounter = 1;
    }

    private void Update()
    {
        AzureSkyController sky = ComponentManager<AzureSkyController>.Value;
        if (sky != null)
        {
            // The time of day wrapping past midnight starts a new day: a fall of more than half a
            // day is that wrap, a smaller one is the clock set back by a restore or the host.
            if (previousTimeOfDay - sky.Azure_Timeline > 12f)
            {
                DayCounter++;
            }
            previousTimeOfDay = sky.Azure_Timeline;
        }

        Network_Host host = ComponentManager<Network_Host>.Value;
        if (!Dravelin_Network.IsHost || host == null) return;
        Vector3 raftPosition = host.raftCollisionManager.transform.position;
        if (new Vector3(raftPosition.x, 0f, raftPosition.z).magnitude > shiftDistance)
        {
            ResetToCenter(raftPosition.x, raftPosition.z);
            shiftCounter++;
            Message_WorldManager_Shift msg = new Message_WorldManager_Shift(Messages.WorldManager_ResetWorldToCenter, host, raftPosition.x, raftPosition.z, shiftCounter);
            ComponentManager<Dravelin_Network>.Value.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Moves the raft, the sea, the landmarks and the creatures and players in the open by the
    /// offset; whatever else sits free in the world moves itself on OnWorldOriginShiftEvent.
    /// </summary>
    public void ResetToCenter(float offsetX, float offsetZ)
    {
        Vector3 shift = new Vector3(offsetX, 0f, offsetZ);
        Network_Host host = ComponentManager<Network_Host>.Value;
        HashSet<Transform> moved = new HashSet<Transform> { host.raftCollisionManager.transform, host.raft.transform, host.water.transform };
        foreach (Landmark landmark in AllLandmarks)
        {
            moved.Add(landmark.transform);
        }
        foreach (Network_Entity entity in FindObjectsOfType<Network_Entity>())
        {
            moved.Add(entity.transform.root);
        }
        foreach (Transform t in moved)
        {
            if (t != null)
            {
                t.position -= shift;
            }
        }
        if (OnWorldOriginShiftEvent != null)
        {
            OnWorldOriginShiftEvent(shift);
        }
    }

    public void RestoreLandmarks(Message_WorldManager_CreateLandmarks msg)
    {
        foreach (RGD_Landmark rgdLandmark in msg.landmarks)
        {
            Landmark landmark = AllLandmarks.Find(l => l.uniqueLandmarkIndex == rgdLandmark.uniqueLandmarkIndex);
            if (landmark != null)
            {
                rgdLandmark.RestoreLandmark(landmark, false);
            }
        }
    }
}

[Serializable]
public class Message_WorldManager_Shift : Message_NetworkBehaviour
{
    public float offsetX;
    public float offsetZ;
    public int newShiftCount;

    public Message_WorldManager_Shift(Messages type, MonoBehaviour_Network behaviour, float offsetX, float offsetZ, int newShiftCount) : base(type, behaviour)
    {
        this.offsetX = offsetX;
        this.offsetZ = offsetZ;
        this.newShiftCount = newShiftCount;
    }
}

/// <summary>
/// The landmarks' items and spawners as they are on the host, for a player who joins.
/// </summary>
[Serializable]
public class Message_WorldManager_CreateLandmarks : Message_NetworkBehaviour
{
    public RGD_Landmark[] landmarks;

    public Message_WorldManager_CreateLandmarks(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    {
        List<RGD_Landmark> rgdLandmarks = new List<RGD_Landmark>();
        foreach (Landmark landmark in WorldManager.AllLandmarks)
        {
            if (landmark.gameObject.activeInHierarchy)
            {
                rgdLandmarks.Add(new RGD_Landmark(landmark));
            }
        }
        landmarks = rgdLandmarks.ToArray();
    }
}

[Serializable]
public class RecieverInfo
{
}
