/*
 * On death, turns off the pufferfish's state machine and lean movement and makes its pickup item
 * collectable.
 */
using UnityEngine;

public class AI_State_Dead_PufferFish : AI_State_Dead
{
    AI_StateMachine_PufferFish stateMachinePufferFish;
    protected override void Awake()
    {
        base.Awake();
        stateMachinePufferFish = stateMachine as AI_StateMachine_PufferFish;
    }
    public override void EnterState()
    {
        base.EnterState();

        stateMachinePufferFish.enabled = false;
        stateMachinePufferFish.pickupItem.canBePickedUp = true;
        stateMachinePufferFish.GetComponent<AI_Movement_Lean>().enabled = false;
    }
}
