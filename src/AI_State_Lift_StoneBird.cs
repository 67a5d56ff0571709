/*
 * Lift state for the stone bird. While rising, it turns the bird toward a point
 * altitudeAbovePlayer above the current target, read from the drop stone state; with no target it
 * only rises.
 */
using UnityEngine;

public class AI_State_Lift_StoneBird : AI_State_Lift
{
    [SerializeField] AI_State_StoneBird_DropStone dropStoneState;
    
    private AI_StateMachine_StoneBird stateMachineStoneBird;

    protected override void Awake()
    {
        base.Awake();
        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (stateMachineStoneBird.target != null)
            movement.Look(stateMachine.transform, stateMachineStoneBird.target.transform.position + Vector3.up*dropStoneState.altitudeAbovePlayer, movement.rotationSpeed);
    }
}
