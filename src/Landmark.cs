using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An island or wreck in the world, with the items lying on it.
/// </summary>
public class Landmark : MonoBehaviour
{
    public uint uniqueLandmarkIndex;
    public List<PickupItem> items = new List<PickupItem>();

    private void Awake()
    {
        WorldManager.AllLandmarks.Add(this);
    }

    private void OnDestroy()
    {
        WorldManager.AllLandmarks.Remove(this);
    }

    public PickupItem GetLandmarkItemByLocalPosition(Vector3 localPosition)
    {
        return items.Find(item => item != null && Vector3.Distance(transform.InverseTransformPoint(item.transform.position), localPosition) < 0.01f);
    }
}
