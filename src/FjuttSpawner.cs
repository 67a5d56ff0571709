using UnityEngine;

/// <summary>
/// Spawns the landmark that is removed for good once the players have cleared it.
/// </summary>
public class FjuttSpawner : MonoBehaviour
{
    public static bool landmarkRemoved;
}
