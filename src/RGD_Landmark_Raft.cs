using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of a raft landmark; it holds only what every landmark record holds.
/// </summary>
[Serializable]
public class RGD_Landmark_Raft : RGD_Landmark
{
    public RGD_Landmark_Raft(RaftLandmark raftLandmark, Landmark landmark) : base(landmark)
    {
    }

    public RGD_Landmark_Raft(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }
}
