using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of one pickup on a landmark. LocalPosition, in the landmark's space, is the key
/// that finds the item again on restore.
/// </summary>
[Serializable]
public class RGD_LandmarkItem : SerializableBehaviour
{
    public uint index;
    public SerializableVector3 LocalPosition;
    public bool active;
    public int yieldCount;

    public RGD_LandmarkItem(PickupItem item, Landmark landmark)
    {
        index = item.networkID != null ? item.networkID.ObjectIndex : 0;
        LocalPosition = new SerializableVector3(landmark.transform.InverseTransformPoint(item.transform.position));
        active = item.gameObject.activeSelf;
        yieldCount = item.yield != null ? item.yield.Count : 0;
    }

    public RGD_LandmarkItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "Index": index = (uint)entry.Value; break;
                case "LocalPosition": LocalPosition = (SerializableVector3)entry.Value; break;
                case "Active": active = (bool)entry.Value; break;
                case "YieldCount": yieldCount = (int)entry.Value; break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Index", index);
        info.AddValue("LocalPosition", LocalPosition);
        info.AddValue("Active", active);
        info.AddValue("YieldCount", yieldCount);
    }

    /// <summary>
    /// A missing active or yield count leaves the item as it is: active, and a count no yield
    /// reaches, so nothing is trimmed.
    /// </summary>
    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        index = 0;
        LocalPosition = null;
        active = true;
        yieldCount = int.MaxValue;
    }
}
