using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of a stationary anchor block. Only an anchor settled at the bottom is put back;
/// anything else comes back raised.
/// </summary>
[Serializable]
public class RGD_AnchorStationary : RGD_Block
{
    public bool atBottom;
    public float jointDistance;
    public SerializableVector3 anchorPosition;
    public SerializableVector3 anchorRotation;

    public RGD_AnchorStationary(RGDType type, Block block, Anchor_Stationary anchor) : base(type, block)
    {
        atBottom = anchor.AtBottom;
        jointDistance = anchor.JointDistance;
        anchorPosition = new SerializableVector3(anchor.GetAnchorTransform().position);
        anchorRotation = new SerializableVector3(anchor.GetAnchorTransform().eulerAngles);
    }

    public RGD_AnchorStationary(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "AtBottom": atBottom = (bool)entry.Value; break;
                case "JointDistance": jointDistance = (float)entry.Value; break;
                case "AnchorPosition": anchorPosition = (SerializableVector3)entry.Value; break;
                case "AnchorRotation": anchorRotation = (SerializableVector3)entry.Value; break;
            }
        }
    }

    public void RestoreAnchor(Anchor_Stationary anchor)
    {
        if (anchor == null || !atBottom)
        {
            return;
        }

        anchor.AtBottom = true;
        anchor.CanUse = true;
        anchor.DroppingAnchor = false;
        anchor.GetAnchorBody().isKinematic = true;

        Transform anchorTransform = anchor.GetAnchorTransform();
        anchorTransform.SetParent(null);
        anchorTransform.position = anchorPosition.Value;
        anchorTransform.eulerAngles = anchorRotation.Value;
        anchor.Rope.SetPosition(0, anchorTransform);
        anchor.Rope.SetPosition(1, anchor.RopeConnectionPoint);
        anchor.JointDistance = jointDistance;

        Raft raft = ComponentManager<Raft>.Value;
        if (raft != null)
        {
            raft.AddAnchor(anchorTransform, true, anchor.gameObject);
        }
        else
        {
            Debug.LogError("NULL, Can't restore stationary anchor because the raft was not found");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("AtBottom", atBottom);
        info.AddValue("JointDistance", jointDistance);
        info.AddValue("AnchorPosition", anchorPosition);
        info.AddValue("AnchorRotation", anchorRotation);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        atBottom = false;
        jointDistance = 0f;
        anchorPosition = new SerializableVector3(Vector3.zero);
        anchorRotation = new SerializableVector3(Vector3.zero);
    }
}
