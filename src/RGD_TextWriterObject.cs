/*
 * Saves a block's text together with the object index of the Block on the same object.
 * TextWriterManager uses that index to find the block again and restore its text.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of the text written on a block, found again by the block's object index.
/// </summary>
[Serializable]
public class RGD_TextWriterObject : RGD
{
    public uint blockObjectIndex;
    public string text;

    public RGD_TextWriterObject(TextWriterObject obj) : base(RGDType.ID_TextWriterObject)
    {
        Block block = obj.GetComponent<Block>();
        // An object with no Block component saves index 0.
        blockObjectIndex = block != null ? block.ObjectIndex : 0;
        text = obj.text;
    }

    public RGD_TextWriterObject(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "BlockObjectIndex": blockObjectIndex = (uint)entry.Value; break;
                case "Text": text = (string)entry.Value; break;
            }
        }
    }

    /// <summary>
    /// Only the text is written here, and a null object is ignored. Finding the object by
    /// blockObjectIndex is left to the caller.
    /// </summary>
    public void RestoreTextWriterObject(TextWriterObject obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.text = text;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("BlockObjectIndex", blockObjectIndex);
        info.AddValue("Text", text);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        blockObjectIndex = 0;
        // A record with no Text entry restores an empty text rather than null.
        text = "";
    }
}
