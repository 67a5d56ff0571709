/*
 * Pairs a world, stored as its guid string, and a player's steam id with a saved player record,
 * and writes all three under WorldGuid, SteamID and Player.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// One user's player in one world.
/// </summary>
[Serializable]
public class RGD_User : SerializableBehaviour
{
    public string worldGuid;
    public ulong steamID;
    public RGD_Player rgdPlayer;

    public RGD_User(Guid worldGuid, Network_Player player)
    {
        // The guid is kept as a string, and RGD_Users compares it in the same ToString form when
        // looking a user up.
        this.worldGuid = worldGuid.ToString();
        steamID = player.steamID.m_SteamID;
        // The player record is taken at this moment, so it holds the player as they were when this
        // entry was made.
        rgdPlayer = new RGD_Player(player);
    }

    public RGD_User(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "WorldGuid": worldGuid = (string)entry.Value; break;
                case "SteamID": steamID = (ulong)entry.Value; break;
                case "Player": rgdPlayer = (RGD_Player)entry.Value; break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("WorldGuid", worldGuid);
        info.AddValue("SteamID", steamID);
        info.AddValue("Player", rgdPlayer);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        worldGuid = "";
        steamID = 0;
        rgdPlayer = null;
    }
}
