/*
 * On death, the host drops any carried stone at the bird's position. Every machine then switches
 * off the bird's state machine, stone model, animator and lean movement. It also makes the pickup
 * collectable and enables the ragdoll with a push along the bird's forward direction.
 */
using UnityEngine;

public class AI_State_Dead_StoneBird : AI_State_Dead
{
    [SerializeField] private RagdollManager ragdollManager;
    private AI_StateMachine_StoneBird stateMachineStoneBird;

    protected override void Awake()
    {
        base.Awake();

        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    public override void EnterState()
    {
        base.EnterState();

        //drop stone if carring
        if (Dravelin_Network.IsHost && stateMachineStoneBird.dropStoneState.HasStone)
            stateMachineStoneBird.dropStoneState.DropStone(transform.position);


        stateMachineStoneBird.enabled = false;
        stateMachineStoneBird.dropStoneState.SetStoneModelState(false);
        stateMachineStoneBird.animController.SetAnimatorState(false);
        stateMachineStoneBird.GetComponent<AI_Movement_Lean>().enabled = false;
        stateMachineStoneBird.pickupItem.canBePickedUp = true;
        ragdollManager.SetRagdollState(true, transform.forward * 100f);
    }
}
