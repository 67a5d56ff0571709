using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something a player can pick up, giving the items of its yield.
/// </summary>
public class PickupItem : MonoBehaviour
{
    public bool canBePickedUp = true;
    public PickupItem_Networked networkID;
    public List<Item_Base> yield = new List<Item_Base>();
}
