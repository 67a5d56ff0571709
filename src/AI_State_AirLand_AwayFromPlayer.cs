/*
 * Adds a player-distance check to the random landing point. A point within minDistanceFromPlayer
 * of any remote user is redrawn through the base method, for up to 200 rounds. It returns false if
 * every round still finds a player too close, leaving the last point drawn in landPosition.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_AirLand_AwayFromPlayer : AI_State_AirLand
{
    #region Variables
    [Title("Avoid landing near player settings")]
    [SerializeField] float minDistanceFromPlayer = 3;
    Dictionary<CSteamID, Network_Player> users;
    #endregion

    protected override void Start()
    {
        base.Start();

        var network = ComponentManager<Dravelin_Network>.Value;
        if(network != null) users = ComponentManager<Dravelin_Network>.Value.remoteUsers;
    }

    public override bool SetRandomLandPosition()
    {
        // Without any land in reach there is nothing to check against the players.
        if (!base.SetRandomLandPosition()) return false;

        for (int i = 0; i < 200; i++)
        {
            bool fail = false;
            foreach (Network_Player p in users.Values)
            {
                if (p == null) continue;
                if(Vector3.Distance(landPosition, p.transform.position) <= minDistanceFromPlayer)
                {
                    fail = true;
                    Debug.DrawLine(landPosition, landPosition + Vector3.up * 3, Color.red, 2);
                    base.SetRandomLandPosition();
                    // Stops checking the other players once one is too close. The new point is
                    // tested against all of them in the next round.
                    break;
                }
            }

            if(!fail)
            {
                return true;
            }
        }

        return false;
    }
}
