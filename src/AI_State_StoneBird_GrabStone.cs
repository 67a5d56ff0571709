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

        if(grabStoneTimer >= grabStoneTime)
        {
            // Timer reset keeps the state from starting GrabStone twice in the same period.
            grabStoneTimer = 0;
            StartCoroutine(GrabStone(liftOffDelay));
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
        // ChangeState runs after the delay, so the state stays active during it.
        stateMachine.ChangeState(nextState);
    }

    public override RGD_AI_State SaveState()
    {
        return new RGD_Stonebird_GrabStone(this);
    }
}
