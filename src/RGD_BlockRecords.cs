/*
 * Declares the per-block record types, each a subclass of RGD_Block that has only a serialization
 * constructor, so instances here come from deserialized data. RGD_Storage alone adds a field: a
 * nested inventory record that it writes, reads and hands on to a live inventory.
 */
using System;
using System.Runtime.Serialization;

// Records of the blocks the loader restores by type. Only the storage holds state of its own;
// the others carry only the block record, so their restore methods have nothing to apply.

[Serializable]
public class RGD_Door : RGD_Block
{
    /// <summary>
    /// Chains to RGD_Block, which reads the common block values; no extra names are read here.
    /// </summary>
    public RGD_Door(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void Restore(Door door)
    {
    }
}

[Serializable]
public class RGD_Cropplot : RGD_Block
{
    public RGD_Cropplot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreCropplot(Cropplot cropplot, PlantManager plantManager)
    {
    }
}

[Serializable]
public class RGD_CookingStand : RGD_Block
{
    public RGD_CookingStand(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreStand(CookingStand stand)
    {
    }
}

[Serializable]
public class RGD_Storage : RGD_Block
{
    /// <summary>
    /// This stays null when the save has no Inventory entry or stored null under that name.
    /// </summary>
    public RGD_PlayerInventory rgdInventory;

    public RGD_Storage(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                // The cast requires the stored value to be a RGD_PlayerInventory or null.
                case "Inventory": rgdInventory = (RGD_PlayerInventory)entry.Value; break;
            }
        }
    }

    public void RestoreInventory(Inventory inventory)
    {
        // A null record leaves the live inventory untouched, with whatever it already holds.
        if (rgdInventory != null)
        {
            rgdInventory.RestoreInventory(inventory);
        }
    }

    /// <summary>
    /// Writes the base block values first, then the inventory under the name Inventory, which the
    /// constructor matches.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Inventory", rgdInventory);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Null is what a save without an Inventory entry loads with.
        rgdInventory = null;
    }
}

[Serializable]
public class RGD_AnchorThrowable : RGD_Block
{
    public RGD_AnchorThrowable(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreAnchorThrowable(Anchor_Throwable_Stand stand)
    {
    }
}

[Serializable]
public class RGD_ItemCollector : RGD_Block
{
    public RGD_ItemCollector(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreItemCollector(ItemCollector itemCollector)
    {
    }
}

[Serializable]
public class RGD_Scarecrow : RGD_Block
{
    public RGD_Scarecrow(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreScarecrow(Scarecrow scarecrow)
    {
    }
}

[Serializable]
public class RGD_Brick : RGD_Block
{
    public RGD_Brick(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreBrick(Brick_Wet brick)
    {
    }
}

[Serializable]
public class RGD_Birdsnest : RGD_Block
{
    public RGD_Birdsnest(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreBirdsNest(BirdsNest birdsNest)
    {
    }
}

[Serializable]
public class RGD_ResearchTable : RGD_Block
{
    public RGD_ResearchTable(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreResearchTable(ResearchTable researchTable)
    {
    }
}

[Serializable]
public class RGD_Sail : RGD_Block
{
    public RGD_Sail(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreSail(Sail sail)
    {
    }
}

[Serializable]
public class RGD_Sharkbait : RGD_Block
{
    public RGD_Sharkbait(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreSharbait(SharkBait sharkBait)
    {
    }
}

[Serializable]
public class RGD_Reciever : RGD_Block
{
    public RGD_Reciever(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void Restore(Reciever reciever, RecieverInfo recieverInfo)
    {
    }
}
