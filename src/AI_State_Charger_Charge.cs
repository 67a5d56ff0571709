/*
 * Drives a charging enemy's attack. On entry a coroutine spends chargeLoadTime seconds turning
 * toward the target and re-aiming half a unit above it. It then caps the aim point at
 * maxChargeDistance and sets the charge flag. UpdateState moves toward that fixed point only while
 * the flag is set. On arriving within half a unit it clears the flag and starts EndCharge, which
 * damages the target if it is under 2 units away and switches to nextState one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_Charger_Charge : AI_State
{
    [SerializeField] private AI_State nextState;
    [SerializeField, Title("References")]
    private AI_Movement movement;
    [SerializeField]
    private float chargeLoadTime = 4;
    [SerializeField]
    private float chargeRotateSpeed = 5;
    [SerializeField]
    private float chargeSpeed = 5;
    [SerializeField]
    private float chargeDamage = 1;
    [SerializeField]
    private float maxChargeDistance = 3;
    /// <summary>
    /// Set only after loading finishes, and cleared on arrival so that EndCharge starts once per
    /// charge.
    /// </summary>
    private bool charge = false;
    private AI_StateMachine_Charger charger;
    private Vector3 chargePosition;

    protected override void Awake()
    {
        base.Awake();

        // The as cast gives null for any other machine type, and every later read of
        // charger.target or charger.networkHost relies on it.
        charger = stateMachine as AI_StateMachine_Charger;
    }

    public override void EnterState()
    {
        base.EnterState();
        // Until LoadCharge finishes, charge stays false and UpdateState does not move the charger.
        StartCoroutine(LoadCharge());
    }
    public override void UpdateState()
    {
        base.UpdateState();

        if (charge) //charge at players
        {
                movement.MoveLookObstruction(stateMachine.transform, chargePosition, chargeSpeed, movement.rotationSpeed*5);
                if (Helper.WithinDistance(stateMachine.transform.position, chargePosition, 0.5f))
                {
                    charge = false;
                    StartCoroutine(EndCharge());
                }
        }
    }
    
    private IEnumerator EndCharge()
    {
        // Measured from where the charger stops; the target may have moved after the aim point was
        // fixed.
        float distanceToTarget = Vector3.Distance(stateMachine.transform.position, charger.target.transform.position);

        if (distanceToTarget < 2)
        {
            charger.networkHost.DamageEntity(charger.target.Stats, null, chargeDamage, charger.target.transform.position, stateMachine.transform.position - charger.target.transform.position,  EntityType.Enemy);
        }

        yield return new WaitForSeconds(1);

        stateMachine.ChangeState(nextState);

        yield break;
    }


    private IEnumerator LoadCharge()
    {
        float loadTimer = 0;
        while (loadTimer < chargeLoadTime)
        {
            loadTimer += Time.deltaTime;
            chargePosition = charger.target.transform.position + Vector3.up * .5f;
            movement.Look(stateMachine.transform, chargePosition, chargeRotateSpeed);
            yield return null;
        }

        //Check distance to chargepoint, constrain if beyond
        float distanceToPoint = Vector3.Distance(stateMachine.transform.position, chargePosition);
        
        // Example: with the point 5 units away and maxChargeDistance 3, the new point lies 3 units
        // along the same direction; points within 3 units stay as they are.
        if (distanceToPoint > maxChargeDistance)
        {
            Vector3 dir = (chargePosition - stateMachine.transform.position).normalized;
            chargePosition = stateMachine.transform.position + dir*maxChargeDistance;
        }

        charge = true;
        yield break;
    }
}
