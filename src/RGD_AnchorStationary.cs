/*
 * Extends a block record with a stationary anchor's settled flag, its joint distance and the world
 * pose of its anchor transform. Given the live anchor, RestoreAnchor moves that transform back to
 * the saved pose. It then feeds the anchor a create message built locally, so loading goes through
 * the anchor's own Deserialize path.
 */
using System;
using System.Runtime.Serialization;
using Steamworks;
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
        // GetAnchorTransform is read once for position and once for rotation; both values are in
        // world space.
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

    /// <summary>
    /// Settles the anchor at its saved pose the way a settled anchor's network message does.
    /// </summary>
    public void RestoreAnchor(Anchor_Stationary anchor)
    {
        // A null anchor, or a record saved with atBottom false, changes nothing.
        if (anchor == null || !atBottom)
        {
            return;
        }

        Transform anchorTransform = anchor.GetAnchorTransform();
        // The message is built from anchorTransform, so the pose is written to it first.
        anchorTransform.position = anchorPosition.Value;
        anchorTransform.eulerAngles = anchorRotation.Value;
        // SteamUser.GetSteamID returns the local user's ID, which is passed as the sender of the
        // message.
        anchor.Deserialize(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, anchor, anchorTransform, true, jointDistance), SteamUser.GetSteamID());
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // The base block values come first, then the anchor values under the names the constructor
        // matches.
        info.AddValue("AtBottom", atBottom);
        info.AddValue("JointDistance", jointDistance);
        info.AddValue("AnchorPosition", anchorPosition);
        info.AddValue("AnchorRotation", anchorRotation);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Because atBottom defaults to false, a save without an AtBottom entry restores no anchor.
        atBottom = false;
        jointDistance = 0f;
        anchorPosition = new SerializableVector3(Vector3.zero);
        anchorRotation = new SerializableVector3(Vector3.zero);
    }
}
