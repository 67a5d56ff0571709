/*
 * Base save record. Each subclass writes its own named values after calling the base, and reads
 * them back by matching entry names in its serialization constructor.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// A save record. type tells the loader how to restore it; records load in sortingOrder.
/// </summary>
[Serializable]
public class RGD : SerializableBehaviour
{
    public RGDType type;
    public int sortingOrder;

    public RGD()
    {
    }

    public RGD(RGDType type)
    {
        this.type = type;
    }

    /// <summary>
    /// Unknown names are skipped and absent names leave their field untouched, so these names must
    /// match those written in GetObjectData.
    /// </summary>
    public RGD(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "Type": type = (RGDType)entry.Value; break;
                case "SortingOrder": sortingOrder = (int)entry.Value; break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Type", type);
        info.AddValue("SortingOrder", sortingOrder);
    }

    /// <summary>
    /// [OnDeserializing] makes the formatter call this as deserialization of the object begins.
    /// Subclasses chain to it before setting their own defaults.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        sortingOrder = 0;
    }
}
