/*
 * Extends the AI state save record with a grab stone state's timer, saved under GrabStoneTimer and
 * written back when that state is restored.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Stonebird_GrabStone : RGD_AI_State
{
    public float grabStoneTimer;

    public RGD_Stonebird_GrabStone(AI_State_StoneBird_GrabStone state) : base(state)
    {
        grabStoneTimer = state.grabStoneTimer;
    }

    public RGD_Stonebird_GrabStone(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "GrabStoneTimer": grabStoneTimer = (float)entry.Value; break;
            }
        }
    }

    /// <summary>
    /// Base values are applied first. The timer is written only when the given state casts to a
    /// grab stone state, so another state type gets just the base values.
    /// </summary>
    public override void RestoreState(AI_State state)
    {
        base.RestoreState(state);
        AI_State_StoneBird_GrabStone grabStoneState = state as AI_State_StoneBird_GrabStone;
        if (grabStoneState != null)
        {
            grabStoneState.grabStoneTimer = grabStoneTimer;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("GrabStoneTimer", grabStoneTimer);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // A save without a GrabStoneTimer entry restores the timer as 0.
        grabStoneTimer = 0f;
    }
}
