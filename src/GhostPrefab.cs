/*
 * Serializable record pairing a brush and a prefab index with a transform.
 */
using UnityEngine;

[System.Serializable]
public class GhostPrefab
{
    public BrushAsset brush;
    public Transform transform;
    public int prefabIndex;
}
