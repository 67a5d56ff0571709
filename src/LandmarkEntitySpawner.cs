using UnityEngine;

/// <summary>
/// A place on a landmark where creatures are spawned; spawnerIndex is unique within its landmark.
/// </summary>
public class LandmarkEntitySpawner : MonoBehaviour
{
    public uint spawnerIndex;
    public uint ObjectIndex;
}
