using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record of the state a creature was in; stateIndex finds the same state on load.
/// </summary>
[Serializable]
public class RGD_AI_State : SerializableBehaviour
{
    public uint stateIndex;

    public RGD_AI_State(AI_State state)
    {
        stateIndex = state.stateIndex;
    }

    public RGD_AI_State(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "StateIndex": stateIndex = (uint)entry.Value; break;
            }
        }
    }

    public virtual void RestoreState(AI_State state)
    {
        // The base record holds only the index, which was used to find the state.
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("StateIndex", stateIndex);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        stateIndex = 0;
    }
}
