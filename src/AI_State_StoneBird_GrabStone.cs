using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Bird sits for grabStoneTime, then after liftOffDelay shows the stone and moves to nextState.
/// </summary>
public class AI_State_StoneBird_GrabStone : AI_State
{
    [SerializeField, Title("What state to switch to when state is complete")]
    private AI_State nextState;

    [Title("Grab stone settings")]
    [SerializeField] private float grabStoneTime = 1;
    [SerializeField] private float liftOffDelay = 1;
    [ReadOnly]
    public float grabStoneTimer = 0;
    
    private AI_StateMachine_StoneBird stateMachineStoneBird;
    public object WaitForSecondsAction { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        grabStoneTimer += Time.deltaTime;

        // One grab runs at a time, however long the lift-off delay is.
        if(grabStoneTimer >= grabStoneTime && WaitForSecondsAction == null)
        {
            grabStoneTimer = 0;
            WaitForSecondsAction = StartCoroutine(GrabStone(liftOffDelay));
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        stateMachineStoneBird.animController.SetBool("Flying", false);
        stateMachineStoneBird.animController.SetBool("GrabbingStone", true);
    }

    public override void ExitState()
    {
        base.ExitState();
        // A grab still waiting is dropped, so it can't change the state of a bird that left.
        StopAllCoroutines();
        WaitForSecondsAction = null;
        stateMachineStoneBird.animController.SetBool("Flying", true);
        stateMachineStoneBird.animController.SetBool("GrabbingStone", false);
    }

    private IEnumerator GrabStone(float timeDelay)
    {
        // The animator is told the bird has a stone before the model is shown.
        stateMachineStoneBird.animController.SetBool("HasStone", true);
        yield return new WaitForSeconds(timeDelay);
        ParticleManager.PlaySystem("Vulture_PullStone", transform.position, true);
        stateMachineStoneBird.dropStoneState.SetStoneModelState(true);
        // ChangeState runs after the delay, so the state stays active during it; leaving the
        // state earlier stops this.
        stateMachine.ChangeState(nextState);
    }

    public override RGD_AI_State SaveState()
    {
        return new RGD_Stonebird_GrabStone(this);
    }
}
