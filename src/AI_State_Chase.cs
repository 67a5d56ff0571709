/*
 * Chases a remote player. While it has a target it speeds toward targetMovementSpeed and steers
 * around obstacles toward the player. On coming within distanceToChaseTarget it raises
 * Action_ChaseComplete and switches to nextState. Without a target it picks the first valid
 * player, or switches to fallbackState if there is none.
 */
using System;
using Steamworks;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_Chase : AI_State
{
    public Action<Network_Player> Action_ChaseComplete;
    [SerializeField, Title("What state to switch to when reaching destination")]
    AI_State nextState;
    [SerializeField, Title("What state to switch to if target is null")]
    protected AI_State fallbackState;

    #region Variables
    [Title("References")]
    [SerializeField] AI_Movement movement;

    [Title("What distance counts as reached chase target")]
    [SerializeField] float distanceToChaseTarget = 2;
    [Title("What speed to aim for when chasing")]
    [SerializeField] float targetMovementSpeed = 1;

    [ReadOnly, Title("Debuging")]
    [SerializeField] protected Network_Player target;
    protected Dravelin_Network network;
    #endregion

    protected override void Start()
    {
        base.Start();
        network = ComponentManager<Dravelin_Network>.Value;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // A target that has been destroyed compares equal to null under Unity's object equality,
        // which triggers a new search.
        if (target == null)
        {
            FindNewTarget();
        }
        else
        {
            movement.ChangeMovementSpeedTowards(targetMovementSpeed, 5);
            movement.MoveLookObstruction(stateMachine.transform, target.transform.position, movement.movementSpeed, movement.rotationSpeed);

            if (Helper.WithinDistance(stateMachine.transform.position, target.transform.position, distanceToChaseTarget))
            {
                // Raises the event before changing state, so listeners still receive the player
                // that was reached.
                if (Action_ChaseComplete != null) Action_ChaseComplete(target);
                stateMachine.ChangeState(nextState);
            }
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        FindNewTarget();
    }

    /// <summary>
    /// Returns true if successfully changed target
    /// </summary>
    /// <returns></returns>
    protected virtual bool FindNewTarget()
    {
        // Fetched here as well because EnterState can search before Start has set network.
        if (network == null) network = ComponentManager<Dravelin_Network>.Value;

        // Takes the first valid player in the dictionary's order, not the nearest. When none
        // qualifies, target keeps its previous value.
        foreach (Network_Player player in network.remoteUsers.Values)
        {
            if (player == null) continue;
            if (Helper.IsValidTarget(player))
            {             
                target = player;
                return true;
            }
        }
        stateMachine.ChangeState(fallbackState);
        return false;
    }
}
