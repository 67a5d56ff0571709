/*
 * On Awake, copies the inspector's items into one static list, replacing any earlier list. Items
 * are then found by UniqueIndex, or null if none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    private static readonly List<Item_Base> allItems = new List<Item_Base>();

    [SerializeField] private Item_Base[] items;

    private void Awake()
    {
        allItems.Clear();
        allItems.AddRange(items);
    }

    public static Item_Base GetItemByIndex(int uniqueIndex)
    {
        return allItems.Find(i => i.UniqueIndex == uniqueIndex);
    }
}
