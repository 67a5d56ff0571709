/*
 * Stores one painting brush as a Unity asset created from the asset menu. It holds the prefabs to
 * place, rotation and scale ranges, terrain settings and ghost preview values. The validity
 * properties require a usable first prefab and a parent name before painting.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Brush", menuName = "PrefabPainter/Brush")]
public class BrushAsset : ScriptableObject
{
    public List<Transform> prefabs = new List<Transform>();

    public string paintParentName = string.Empty;

    public bool followTerrain;
    public float minDistanceCheck = 0.1f;
    public Vector3 minRotation = Vector3.zero;
    public Vector3 maxRotation = Vector3.zero;
    public float minScale = 1.0f;
    public float maxScale = 1.0f;
    public float terrainOffset;
    public string tmpName = string.Empty;
    public float ghostScale = 1.0f;
    public Vector3 ghostEuler = Vector3.zero;
    public float brushRadius = 1.0f;
    [HideInInspector]
    public Transform paintParent;
    public bool IsValidToPaintWith
    {
        get
        {
            return HasValidPrefabs && !string.IsNullOrEmpty(paintParentName);
        }
    }
    public bool HasValidPrefabs
    {
        get
        {
            // Only the first entry is null-checked, so a list whose later entries are null still
            // counts as valid.
            return prefabs != null && prefabs.Count > 0 && prefabs[0] != null;
        }
    }
    private int currentPrefabIndex;
    public int CurrentPrefabIndex
    {
        get
        {
            return currentPrefabIndex;
        }

        set
        {
            // With no prefabs, any assigned value leaves the index at 0.
            if (prefabs.Count == 0)
            {
                currentPrefabIndex = 0;
                return;
            }

            currentPrefabIndex = value;
            // Other values are clamped to the range -1 to Count-1: with three prefabs, 5 becomes 2
            // and -4 becomes -1.
            if (currentPrefabIndex > prefabs.Count - 1)
            {
                currentPrefabIndex = prefabs.Count - 1;
            }
            else if (currentPrefabIndex < -1)
            {
                currentPrefabIndex = -1;
            }
        }
    }
    public List<Transform> paintedObjects;
}
