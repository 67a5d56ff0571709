/*
 * Turns an inventory's item list into an array of unique indices for saving, and on load turns the
 * array back into items by looking each index up through ItemManager.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save record of an inventory: the unique index of each item, in order.
/// </summary>
[Serializable]
public class RGD_PlayerInventory : SerializableBehaviour
{
    public int[] itemIndices;

    public RGD_PlayerInventory(Inventory inventory)
    {
        List<int> indices = new List<int>();
        if (inventory != null && inventory.items != null)
        {
            foreach (Item_Base item in inventory.items)
            {
                // Null slots are skipped, so the array holds only real items and can be shorter
                // than the list.
                if (item != null)
                {
                    indices.Add(item.UniqueIndex);
                }
            }
        }
        itemIndices = indices.ToArray();
    }

    public RGD_PlayerInventory(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "ItemIndices": itemIndices = (int[])entry.Value; break;
            }
        }
    }

    public void RestoreInventory(Inventory inventory)
    {
        // A missing array, from a save with nothing under ItemIndices, leaves the inventory
        // untouched, while an empty array clears it.
        if (inventory == null || itemIndices == null)
        {
            return;
        }

        List<Item_Base> items = new List<Item_Base>();
        foreach (int index in itemIndices)
        {
            Item_Base item = ItemManager.GetItemByIndex(index);
            // Indices that ItemManager does not find are dropped. For example, saved 3, 7, 9 with
            // 7 unknown restores the two items 3 and 9, in that order.
            if (item != null)
            {
                items.Add(item);
            }
        }
        inventory.items = items;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("ItemIndices", itemIndices);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        itemIndices = null;
    }
}
