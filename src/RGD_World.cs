using Sirenix.OdinInspector;
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// This class gets serialized using a custom constructor & GetObjectData pair.
/// </summary>
[Serializable]
public class RGD_World : SerializableBehaviour
{
    #region Variables
    public float raftXPos;
    public float raftZPos;
    public float raftYRot;
    public string worldGuid;
    public float timeOfDay;
    public int weatherIndex;
    public int dayCounter;

    public bool fjuttLandmarkRemoved;
    public bool radioTowerReached;
    #endregion

    #region Constructors
    /// <summary>
    /// The constructor used to save the settings so we can serialize. The other constructor below must always match this.
    /// </summary>
    public RGD_World(AzureSkyController skyController, Raft raft, RaftCollisionManager raftCollisionManager, WeatherManager weatherManager) : base()
    {
        // For every variable you want to save:
        raftXPos = raftCollisionManager.transform.position.x;
        // Only the x and z position and the y rotation are saved.
        raftZPos = raftCollisionManager.transform.position.z;
        raftYRot = raftCollisionManager.transform.eulerAngles.y;
        timeOfDay = skyController.Azure_Timeline;
        worldGuid = SaveAndLoad.WorldGuid.ToString();
        weatherIndex = weatherManager.GetCurrentWeatherIndex();
        dayCounter = WorldManager.DayCounter;
        
        fjuttLandmarkRemoved = FjuttSpawner.landmarkRemoved;
        radioTowerReached = RadarSpawner.RadioTowerReached;
    }

    /// <summary>
    /// The constructor used to load the settings.
    /// </summary>
    public RGD_World(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // For each entry in the settings.
        foreach (SerializationEntry entry in info)
        {
            // Handle mapping the stored entry to the appropriate property. Each entry you do not use like this becomes default. - Better when new entries are added over versions.
            switch (entry.Name)
            {
                // Only the position and rotation fields turn NaN into 0, so a bad saved value
                // can't place the raft at a NaN position.
                case "RaftPosX": raftXPos = (float)entry.Value; if (float.IsNaN(raftXPos)) { raftXPos = 0; } break;
                case "RaftPosZ": raftZPos = (float)entry.Value;  if (float.IsNaN(raftZPos)) { raftZPos = 0; } break;
                case "RaftRotY": raftYRot = (float)entry.Value;  if (float.IsNaN(raftYRot)) { raftYRot = 0; } break;
                // Each cast unboxes to the exact stored type. If a field's saved type changes,
                // older saves holding the old type will throw here.
                case "WorldGuid": worldGuid = (string)entry.Value; break;
                case "TimeOfDay": timeOfDay = (float)entry.Value; break;
                case "WeatherIndex": weatherIndex = (int)entry.Value; break;
                case "DayCounter": dayCounter = (int)entry.Value; break;
                case "FjuttLandmark": fjuttLandmarkRemoved = (bool)entry.Value; break;
                case "RadioTowerReached": radioTowerReached = (bool)entry.Value; break;
            }
        }
    }

    public void RestoreWorld(AzureSkyController skyController, Raft raft, RaftCollisionManager raftCollisionManager, WeatherManager weatherManager)
    {
        raftCollisionManager.transform.eulerAngles = new Vector3(0, raftYRot, 0);
        Transform raftTransform = raft.transform;
        // Height is not saved, so the raft is always restored at y = 0.
        Vector3 raftPos = new Vector3(raftXPos, 0f, raftZPos);
        // The collision manager and the raft get the same position so the two stay together after
        // loading.
        raftCollisionManager.transform.position = raftPos;
        raftTransform.position = raftPos;
        
        SaveAndLoad.WorldGuid = new Guid(worldGuid);
        skyController.AzureSetTime(timeOfDay, skyController.Azure_DayCycle);
        weatherManager.SetWeather(weatherIndex, true);
        WorldManager.DayCounter = dayCounter;

        if (fjuttLandmarkRemoved)
        {
   	        // A missing spawner only logs an error, so loading still goes on.
   	        FjuttSpawner spawner = UnityEngine.Object.FindObjectOfType<FjuttSpawner>();
            if (spawner != null)
            {
                UnityEngine.Object.Destroy(spawner.gameObject);
            }
	        else
	        {
		        Debug.LogError("NULL: Can't destroy fjuttSpawner because object was not found in scene");
	        }
        }
        // Written whether or not the spawner was found, so a save without the removal also clears
        // a true flag left over from an earlier world.
        FjuttSpawner.landmarkRemoved = fjuttLandmarkRemoved;
        
        RadarSpawner.RadioTowerReached = radioTowerReached;
    }
    #endregion

    #region Methods
    /// <summary>
    /// This is the method that builds the serialized info. Like the constructor, it should match the number of values from the other pair.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // For every variable you want to save:
        info.AddValue("RaftPosX", raftXPos);
        // These key strings must match the cases in the loading constructor exactly. A renamed key
        // is skipped on load and its field keeps its default.
        info.AddValue("RaftPosZ", raftZPos);
        info.AddValue("RaftRotY", raftYRot);
        info.AddValue("WorldGuid", worldGuid);
        info.AddValue("TimeOfDay", timeOfDay);
        info.AddValue("WeatherIndex", weatherIndex);
        info.AddValue("DayCounter", dayCounter);
        info.AddValue("FjuttLandmark", fjuttLandmarkRemoved);
        info.AddValue("RadioTowerReached", radioTowerReached);
    }

    /// <summary>
    /// Creating default values in-place in case of corruption or just from having null data.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        raftXPos = 0;
        raftZPos = 0;
        raftYRot = 0;
        worldGuid = Guid.Empty.ToString();
        timeOfDay = 0f;
        // Default weather index when nothing was read.
        weatherIndex = -1;
        dayCounter = 0;
        fjuttLandmarkRemoved = false;
        radioTowerReached = false;
    }
    #endregion
}
