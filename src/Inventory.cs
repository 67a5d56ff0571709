/*
 * A component holding a list of items, empty at first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public List<Item_Base> items = new List<Item_Base>();
}
