/*
 * Runs a simple finite state machine for an AI, and only the host drives it. Start schedules
 * LateStart half a second later, which enters the start state, and each Update ticks the current
 * state. ChangeState exits the old state, remembers it as previousState and enters the new one, so
 * ChangeToPreviousState can step back once.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_StateMachine : MonoBehaviour
{
    [SerializeField, BoxGroup("Statemachine info")]
    private AI_State startState;

    [BoxGroup("Statemachine info"), ReadOnly]
    public AI_State currentState;

    [BoxGroup("Statemachine info"), ReadOnly]
    public AI_State previousState;

    public virtual void Awake() { }

    public virtual void Start()
    {
        if (!Dravelin_Network.IsHost)
        {
            return;
        }
        Invoke("LateStart", 0.5f);
    }

    private void LateStart()
    {
        // If a state was already set during the half-second delay, the start state is never
        // entered.
        if (currentState == null)
        {
            ChangeState(startState);
        }
    }

    public void Update()
    {
        if (!Dravelin_Network.IsHost)
        {
            return;
        }
        UpdateStateMachine();
    }

    protected virtual void UpdateStateMachine()
    {
        if (currentState != null)
        {
            currentState.UpdateState();
        }
    }

    public void ChangeToPreviousState()
    {
        if (!Dravelin_Network.IsHost)
        {
            return;
        }
        ChangeState(previousState);
    }

    public void ChangeState(AI_State newState)
    {
        if (currentState != null)
        {
            currentState.ExitState();
        }
        // previousState is overwritten on every change. After A then B, two calls to
        // ChangeToPreviousState give A and then B again.
        previousState = currentState;
        currentState = newState;
        // A null state is allowed and leaves the machine idle, because UpdateStateMachine skips a
        // null currentState.
        if (currentState != null)
        {
            currentState.EnterState();
        }
    }
}
