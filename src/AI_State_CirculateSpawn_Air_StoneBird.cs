/*
 * Circling state for the stone bird. When a living player is within playerDistance on the
 * horizontal plane and the drop cooldown is over, it goes to the drop state if it carries a stone.
 * Otherwise it goes to the land state if a landing spot is found. The range check also stores the
 * found player as the state machine's target, which the drop and lift states aim at.
 */
using UnityEngine;
using Steamworks;
using Sirenix.OdinInspector;

public class AI_State_CirculateSpawn_Air_StoneBird : AI_State_CirculateSpawn_Air
{
    [Title("References")]
    [SerializeField] AI_State_AirLand landState;
    [SerializeField] AI_State_StoneBird_DropStone dropStoneState;
    AI_StateMachine_StoneBird statemachineStoneBird;

    protected override void Awake()
    {
        base.Awake();

        statemachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    public override void UpdateState()
    {
        Circulate();
        if (PlayerIsWithinRange() && statemachineStoneBird.dropStoneState.CanDropStone)
        {
            if (statemachineStoneBird.dropStoneState.HasStone)
                stateMachine.ChangeState(dropStoneState);
            else if (landState.SetRandomLandPosition())
                stateMachine.ChangeState(landState);
        }
    }

    protected override bool PlayerIsWithinRange()
    {
        if (users != null)
        {
            foreach (Network_Player user in users.Values)
            {
                if (user != null)
                {
                    if (user.PlayerScript.IsDead)
                    {
                        continue;
                    }

                    Vector3 a = statemachineStoneBird.transform.position;
                    Vector3 b = user.transform.position;
                    // Height is flattened: a bird at y 20 and a player at y 0 who are 1 unit apart
                    // sideways give a distance of 1.
                    b.y = a.y;

                    float dist = Vector3.Distance(a, b);

                    if (dist <= playerDistance)
                    {
                        statemachineStoneBird.target = user;
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
