using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of a seagull: its indices, position and health.
/// </summary>
[Serializable]
public class RGD_Seagull : RGD_Entity
{
    public RGD_Seagull(Seagull seagull) : base(RGDType.Entity_Seagull, seagull, seagull.entityComponent)
    {
    }

    public RGD_Seagull(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
    }

    public void RestoreSeagull(Seagull seagull)
    {
        RestoreEntity(seagull, seagull == null ? null : seagull.entityComponent);
    }
}
