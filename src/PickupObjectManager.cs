/*
 * Holds one static map from ObjectIndex to pickup, shared by every instance. A pickup added under
 * an index already present replaces the older entry.
 */
using System.Collections.Generic;

/// <summary>
/// The pickups in the world by their ObjectIndex.
/// </summary>
public class PickupObjectManager : MonoBehaviour_Network
{
    private static readonly Dictionary<uint, PickupItem_Networked> pickups = new Dictionary<uint, PickupItem_Networked>();

    private void Awake()
    {
        ComponentManager<PickupObjectManager>.Value = this;
    }

    public static void StartTrackingPickup(PickupItem_Networked pickup)
    {
        pickups[pickup.ObjectIndex] = pickup;
    }

    public static void StopTrackingPickup(PickupItem_Networked pickup)
    {
        PickupItem_Networked tracked;
        // The entry is removed only if the stored pickup is this very object, so stopping a
        // replaced pickup leaves its successor tracked.
        if (pickup != null && pickups.TryGetValue(pickup.ObjectIndex, out tracked) && ReferenceEquals(tracked, pickup))
        {
            pickups.Remove(pickup.ObjectIndex);
        }
    }
}
