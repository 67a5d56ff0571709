using UnityEngine;
using Steamworks;

/// <summary>
/// Like chase, but drops the target as soon as it is no longer a valid water target.
/// </summary>
public class AI_State_Chase_Water : AI_State_Chase {

    public override void UpdateState()
    {
        base.UpdateState();

        // Checked after the base update, so the chase may step towards a target that just left
        // the water; a chase that completed has left the state and keeps its next state.
        if (active && !Helper.IsValidWaterTarget(target))
        {
            FindNewTarget();
        }
    }

    protected override bool FindNewTarget()
    {
        if (network == null) network = ComponentManager<Dravelin_Network>.Value;

        foreach (Network_Player player in network.remoteUsers.Values)
        {
            if (player == null) continue;
            // Only players passing the water check are chosen; otherwise falls back.
            if (Helper.IsValidWaterTarget(player)) 
            {
                target = player;
                return true;
            }
        }
        stateMachine.ChangeState(fallbackState);
        return false;
    }
}
