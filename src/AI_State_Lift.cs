/*
 * Raises an AI straight up. On entry the target is set liftHeight above its current position and
 * the movement speed is set to liftSpeed. Each update then moves toward the target and switches to
 * nextState once within 0.2 units.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_Lift : AI_State
{
    [SerializeField, TitleAttribute("What state to switch to when lift is complete")]
    private AI_State nextState;
    [TitleAttribute("References")]
    [SerializeField] protected AI_Movement movement;

    [TitleAttribute("Lift settings")][SerializeField] private float liftHeight = 3f;
    [SerializeField] private float liftSpeed = 5f;

    private Vector3 targetPoint = Vector3.zero;

    public override void EnterState()
    {
        base.EnterState();

        // Example: at y 2 with liftHeight 3 the target is y 5, taken from this component's
        // transform.
        targetPoint = transform.position + Vector3.up * liftHeight;
        movement.movementSpeed = liftSpeed;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        movement.Move(stateMachine.transform, targetPoint, movement.movementSpeed);

        float dist = Vector3.Distance(stateMachine.transform.position, targetPoint);

        if(dist < 0.2f)
        {
            stateMachine.ChangeState(nextState);
        }
    }
}
