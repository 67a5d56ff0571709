/*
 * Handles a pufferfish blowing up. The host starts the explosion on entering the state and sends a
 * PufferFish_Explode message to the other players. Each machine that runs Explode then waits
 * delayBeforeExplode seconds, spawns the particle prefab and destroys the fish. Only the host
 * deals damage, hitting each player within explosionRadius who is not behind an obstruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_PufferFish_Explode : AI_State
{
    [SerializeField] private GameObject particlePrefab;
    AI_StateMachine_PufferFish stateMachinePufferFish;
    [MinValue(0.1f)]
    [SerializeField, SuffixLabel("sec")] private float delayBeforeExplode = 1;
    [SerializeField] private float explosionRadius = 3;
    [SerializeField] private float explosionDamage = 3;

    protected override void Awake()
    {
        base.Awake();
        stateMachinePufferFish = stateMachine as AI_StateMachine_PufferFish;
    }
    public override void EnterState()
    {
        base.EnterState();
        
        //explode when state entered
        if (Dravelin_Network.IsHost)
        {
            Explode(stateMachine.transform.position);
        }
    }

    public void Explode(Vector3 position)
    {
        if (Dravelin_Network.IsHost && Dravelin_Network.IsHost)
        {
            // Carries the fish's current position to all other players over the reliable game
            // channel.
            Message_NetworkBehaviour_Vector3 msg = new Message_NetworkBehaviour_Vector3(Messages.PufferFish_Explode, stateMachinePufferFish.networkBehaviour, stateMachine.transform.position);
            stateMachinePufferFish.networkBehaviour.network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }

        StartCoroutine(ExplodeCoroutine(position));
    }

    IEnumerator ExplodeCoroutine(Vector3 position)
    {
        yield return new WaitForSeconds(delayBeforeExplode);

        if (Dravelin_Network.IsHost)
        {
            DamageNearbyPlayers();
        }

        // The particles are optional; the fish is destroyed whether or not a prefab is set.
        if (particlePrefab != null)
            Instantiate(particlePrefab, stateMachine.transform.position, Quaternion.identity);
        Destroy(stateMachine.gameObject);

        yield break;
    }

    private void DamageNearbyPlayers()
    {
        Network_Host network_Host = ComponentManager<Network_Host>.Value;
        if (network_Host != null)
        {
            // Players are first gathered by range, and then each one is ray-tested.
            List<Network_Player> players = Helper.PlayersWithinRange(stateMachine.transform.position, explosionRadius);
            if (players != null)
            {
                foreach (var player in players)
                {
                    if (player == null) continue;

                    //make sure player can be seen from pufferfish
                    Vector3 dif = player.transform.position - stateMachine.transform.position;
                    // A hit on the obstruction mask between fish and player blocks damage.
                    if (!Physics.Raycast(stateMachine.transform.position, dif, dif.magnitude, (int)LayerMasks.MASK_Obstruction))
                    {
                        // -dif points from the player back toward the fish and is passed as the
                        // hit direction.
                        network_Host.DamageEntity(player.Stats, null, explosionDamage, player.transform.position, -dif, EntityType.Enemy);
                    }
                }
            }
        }
    }
}
