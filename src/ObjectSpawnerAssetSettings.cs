using System;

/// <summary>
/// Spawn settings for a range of player counts; the fallback is used when no range holds the count.
/// </summary>
[Serializable]
public class ObjectSpawnerAssetSettings
{
    public bool fallback;
    public int minPlayerCount = 1;
    public int maxPlayerCount = 1;

    public bool PlayerCountWithinRange(int playerCount)
    {
        return playerCount >= minPlayerCount && playerCount <= maxPlayerCount;
    }
}
