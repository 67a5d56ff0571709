/*
 * Charger AI state machine that adds to the base host-driven machine. It caches the network host
 * and stores the player handed over by its chase state as the charge target.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_StateMachine_Charger : AI_StateMachine
{
    [HideInInspector]
    public Network_Host networkHost;

    [ReadOnly]
    public Network_Player target;

    public override void Start()
    {
        base.Start();
        networkHost = ComponentManager<Network_Host>.Value;
        // The charge goes at whoever the chase reached.
        GetComponentInChildren<AI_State_Chase>().Action_ChaseComplete += player => target = player;
    }
}
