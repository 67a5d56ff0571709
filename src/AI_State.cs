/*
 * Base for AI states. Each state finds its AI_StateMachine on itself or a parent in Awake, and
 * EnterState and ExitState set and clear the active flag. Overrides should call the base methods
 * so that stateMachine is set and active stays correct. SaveState returns null unless a state has
 * something to save.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State : MonoBehaviour
{
    [InfoBox("Needs to be unique for each state in statemachine")]
    public uint stateIndex;

    protected AI_StateMachine stateMachine;

    protected bool active;

    protected virtual void Awake()
    {
        stateMachine = GetComponentInParent<AI_StateMachine>();
    }

    protected virtual void Start()
    {
    }

    public virtual RGD_AI_State SaveState()
    {
        return null;
    }

    public virtual void UpdateState()
    {
    }
    public virtual void EnterState()
    {
        active = true;
    }

    public virtual void ExitState()
    {
        active = false;
    }
}
