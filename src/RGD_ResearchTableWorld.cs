/*
 * Copies a research table's list of researched item indices into an array for saving, and rebuilds
 * the table's list from that array on load.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save record of what has been researched: the unique index of each researched item.
/// </summary>
[Serializable]
public class RGD_ResearchTableWorld : SerializableBehaviour
{
    public int[] researchedItems;

    public RGD_ResearchTableWorld(Inventory_ResearchTable table)
    {
        if (table != null && table.researchedItems != null)
        {
            researchedItems = table.researchedItems.ToArray();
        }
        else
        {
            // A missing table or list saves an empty array, which on restore empties the table's
            // list instead of leaving it as it is.
            researchedItems = new int[0];
        }
    }

    public RGD_ResearchTableWorld(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "ResearchedItems": researchedItems = (int[])entry.Value; break;
            }
        }
    }

    public void RestoreResearchTableWorld(Inventory_ResearchTable table)
    {
        if (table == null || researchedItems == null)
        {
            return;
        }

        // A new list replaces the table's list. A null array, from a save without ResearchedItems,
        // returned above and kept the old list.
        table.researchedItems = new List<int>(researchedItems);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("ResearchedItems", researchedItems);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        researchedItems = null;
    }
}
