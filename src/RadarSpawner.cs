using UnityEngine;

/// <summary>
/// Spawns the radio tower until the players have reached it.
/// </summary>
public class RadarSpawner : MonoBehaviour
{
    public static bool RadioTowerReached;
}
