/*
 * Saves a stone bird's pose from its state machine's transform, along with its stone flag, drop
 * timer and current AI state, and puts them back in RestoreBird. The current state is saved
 * through its own SaveState, so a state type can add its own fields. On load, that state is found
 * again among the state machine's children by stateIndex. The names HasStone, DropStoneTimer and
 * State must match between GetObjectData and the SerializationInfo constructor.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record of a stone bird: the creature record plus its stone, drop cooldown and current
/// state. Position and Rotation hold the state machine's pose, the part of the bird that flies.
/// </summary>
[Serializable]
public class RGD_Stonebird : RGD_AI_NetworkBehaviour
{
    public bool hasStone;
    public float dropStoneTimer;
    public RGD_AI_State rgdState;

    public RGD_Stonebird(AI_NetworkBehaviour_StoneBird bird) : base(bird)
    {
        AI_StateMachine_StoneBird stateMachine = bird.stateMachineStoneBird;
        Position = new SerializableVector3(stateMachine.transform.position);
        Rotation = new SerializableVector3(stateMachine.transform.eulerAngles);
        hasStone = stateMachine.dropStoneState.HasStone;
        dropStoneTimer = stateMachine.dropStoneState.DropStoneTimer;

        AI_State state = stateMachine.currentState;
        if (state != null)
        {
            // A state whose SaveState returns null falls back to a plain RGD_AI_State record,
            // which holds only what the base record stores.
            rgdState = state.SaveState();
            if (rgdState == null)
            {
                rgdState = new RGD_AI_State(state);
            }
        }
    }

    public RGD_Stonebird(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "HasStone": hasStone = (bool)entry.Value; break;
                case "DropStoneTimer": dropStoneTimer = (float)entry.Value; break;
                case "State": rgdState = (RGD_AI_State)entry.Value; break;
            }
        }
    }

    public void RestoreBird(AI_NetworkBehaviour_StoneBird bird)
    {
        AI_StateMachine_StoneBird stateMachine = bird.stateMachineStoneBird;
        stateMachine.transform.position = Position.Value;
        stateMachine.transform.eulerAngles = Rotation.Value;
        // A health of -1 leaves the bird's current health as it is.
        if (health != -1f)
        {
            bird.networkEntity.stat_health.Value = health;
        }

        // Both the stone model and the animator's HasStone flag are set, so the visible stone and
        // the animation agree.
        stateMachine.dropStoneState.SetStoneModelState(hasStone);
        stateMachine.animController.SetBool("HasStone", hasStone);
        stateMachine.dropStoneState.DropStoneTimer = dropStoneTimer;

        if (rgdState == null)
        {
            return;
        }

        // The states sit under the state machine, inactive ones included.
        foreach (AI_State state in stateMachine.GetComponentsInChildren<AI_State>(true))
        {
            if (state.stateIndex == rgdState.stateIndex)
            {
                // The first state whose stateIndex matches is entered. RestoreState comes after
                // ChangeState, so the saved values are written onto the state once it is current.
                // If the record is an RGD_Stonebird_DropStone, it sets the matched state's timer
                // after dropStoneTimer was set above.
                stateMachine.ChangeState(state);
                rgdState.RestoreState(state);
                break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("HasStone", hasStone);
        info.AddValue("DropStoneTimer", dropStoneTimer);
        info.AddValue("State", rgdState);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        hasStone = false;
        dropStoneTimer = 0f;
        rgdState = null;
    }
}
