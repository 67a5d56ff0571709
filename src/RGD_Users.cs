/*
 * Keeps a list of user records, one per world and steam id. AddUser replaces the entry for a pair,
 * and GetUser finds it again by world guid and steam id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save record of every local user's player, one entry per world and steam id.
/// </summary>
[Serializable]
public class RGD_Users : RGD
{
    public List<RGD_User> users;

    public RGD_Users()
    {
        users = new List<RGD_User>();
    }

    public RGD_Users(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "Users": users = (List<RGD_User>)entry.Value; break;
            }
        }
    }

    public void AddUser(Guid worldGuid, Network_Player player)
    {
        string guid = worldGuid.ToString();
        ulong steamID = player.steamID.m_SteamID;
        // Any earlier entry for the same world and steam id is removed before the new one is
        // appended. AddUser therefore leaves one entry for that pair, at the end of the list.
        users.RemoveAll(u => u != null && u.worldGuid == guid && u.steamID == steamID);
        users.Add(new RGD_User(worldGuid, player));
    }

    public RGD_User GetUser(Guid worldGuid, ulong steamID)
    {
        string guid = worldGuid.ToString();
        // Returns the first matching entry, or null when none matches; null entries are skipped.
        return users.Find(u => u != null && u.worldGuid == guid && u.steamID == steamID);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Users", users);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        users = new List<RGD_User>();
    }
}
