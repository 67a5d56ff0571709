/*
 * Extends the AI state save record with a drop stone state's timer, saved under DropStoneTimer and
 * written back when that state is restored.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Stonebird_DropStone : RGD_AI_State
{
    public float dropStoneTimer;

    public RGD_Stonebird_DropStone(AI_State_StoneBird_DropStone state) : base(state)
    {
        dropStoneTimer = state.DropStoneTimer;
    }

    public RGD_Stonebird_DropStone(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "DropStoneTimer": dropStoneTimer = (float)entry.Value; break;
            }
        }
    }

    /// <summary>
    /// The base record is restored first. The timer is set only when the state really is a drop
    /// stone state; any other state gets only the base values.
    /// </summary>
    public override void RestoreState(AI_State state)
    {
        base.RestoreState(state);
        AI_State_StoneBird_DropStone dropStoneState = state as AI_State_StoneBird_DropStone;
        if (dropStoneState != null)
        {
            dropStoneState.DropStoneTimer = dropStoneTimer;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("DropStoneTimer", dropStoneTimer);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // A save without a DropStoneTimer entry restores the timer as 0.
        dropStoneTimer = 0f;
    }
}
