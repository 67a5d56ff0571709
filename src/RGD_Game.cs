/*
 * Top-level save record for one world. It holds the world's name, its last-played value as ticks,
 * its mode, the largest network and object indices, and the seconds played. It also holds nested
 * records for floating items, landmarks, behaviours, the world and research tables. The formatter
 * serializes each nested record along with this one, through that record's own GetObjectData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a whole world: the game's own values plus the records of everything in it.
/// </summary>
[Serializable]
public class RGD_Game : RGD
{
    public string name;
    public long lastPlayedDateTicks;
    public GameMode mode;
    public int biggestNetworkIndex;
    public int biggestObjectIndex;
    public float timePlayedSeconds;
    public List<RGD_FloatingItem> floatingItems;
    public List<RGD_Landmark> landmarks;
    /// <summary>
    /// Typed as the base RGD, so the list can hold any record subclass, and the formatter keeps
    /// each element's runtime type.
    /// </summary>
    public List<RGD> behaviours;
    public RGD_World world;
    public RGD_ResearchTableWorld researchTableWorld;

    /// <summary>
    /// Starts with three empty lists but leaves world and researchTableWorld null.
    /// </summary>
    public RGD_Game()
    {
        floatingItems = new List<RGD_FloatingItem>();
        landmarks = new List<RGD_Landmark>();
        behaviours = new List<RGD>();
    }

    /// <summary>
    /// A list stored as null is read back as null, replacing the empty list that SetDefaults
    /// created.
    /// </summary>
    public RGD_Game(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "Name": name = (string)entry.Value; break;
                case "LastPlayedDateTicks": lastPlayedDateTicks = (long)entry.Value; break;
                case "Mode": mode = (GameMode)entry.Value; break;
                case "BiggestNetworkIndex": biggestNetworkIndex = (int)entry.Value; break;
                case "BiggestObjectIndex": biggestObjectIndex = (int)entry.Value; break;
                case "TimePlayedSeconds": timePlayedSeconds = (float)entry.Value; break;
                // The list cast needs the stored object to be exactly this generic list type.
                case "FloatingItems": floatingItems = (List<RGD_FloatingItem>)entry.Value; break;
                case "Landmarks": landmarks = (List<RGD_Landmark>)entry.Value; break;
                case "Behaviours": behaviours = (List<RGD>)entry.Value; break;
                case "World": world = (RGD_World)entry.Value; break;
                case "ResearchTableWorld": researchTableWorld = (RGD_ResearchTableWorld)entry.Value; break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        // The base values, type and sortingOrder, are written first, then the game's own values.
        base.GetObjectData(info, sc);
        info.AddValue("Name", name);
        info.AddValue("LastPlayedDateTicks", lastPlayedDateTicks);
        info.AddValue("Mode", mode);
        info.AddValue("BiggestNetworkIndex", biggestNetworkIndex);
        info.AddValue("BiggestObjectIndex", biggestObjectIndex);
        info.AddValue("TimePlayedSeconds", timePlayedSeconds);
        info.AddValue("FloatingItems", floatingItems);
        info.AddValue("Landmarks", landmarks);
        info.AddValue("Behaviours", behaviours);
        info.AddValue("World", world);
        info.AddValue("ResearchTableWorld", researchTableWorld);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // The defaults give a world with an empty name, empty lists, no world record and no
        // research record.
        name = "";
        lastPlayedDateTicks = 0;
        mode = default(GameMode);
        biggestNetworkIndex = 0;
        biggestObjectIndex = 0;
        timePlayedSeconds = 0f;
        floatingItems = new List<RGD_FloatingItem>();
        landmarks = new List<RGD_Landmark>();
        behaviours = new List<RGD>();
        world = null;
        researchTableWorld = null;
    }
}
