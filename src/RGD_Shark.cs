using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of a shark: its indices, position and health.
/// </summary>
[Serializable]
public class RGD_Shark : RGD_Entity
{
    public RGD_Shark(Shark shark) : base(RGDType.Entity_Shark, shark, shark.entityComponent)
    {
    }

    public RGD_Shark(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreShark(Shark shark)
    {
        RestoreEntity(shark, shark == null ? null : shark.entityComponent);
    }
}
