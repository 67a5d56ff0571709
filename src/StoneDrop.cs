/*
 * A dropped stone that reacts on hitting anything on collisionMask. It plays a head-hit or ground
 * particle effect, depending on whether it hit a player, then damages players within aoeRange and
 * destroys itself. Damage is sent only for the player that is local to the machine running the
 * collision.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class StoneDrop : MonoBehaviour
{
    public Rigidbody rigidBody;
    [SerializeField]
    private LayerMask collisionMask;
    private Network_Host network_Host;
    [SerializeField] float damage = 20;
    [SerializeField] float aoeRange = 2;

    private void Start()
    {
        network_Host = ComponentManager<Network_Host>.Value;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (Helper.ObjectIsOnLayer(collision.gameObject, collisionMask))
        {
            // GetComponentInParent lets a hit on a child collider of a player still count as a
            // player hit.
            var player = collision.gameObject.GetComponentInParent<Network_Player>();

            if (player != null)
            {
                ParticleManager.PlaySystem("Vulture_StoneBreakHead", transform.position, true);
            }
            else
            {
                ParticleManager.PlaySystem("Vulture_StoneBreak", transform.position, true);
            }

            DamageAOE(transform.position);
            Destroy(gameObject);
        }
    }

    private void DamageAOE(Vector3 centerPoint)
    {
        List<Network_Player> players = Helper.PlayersWithinRange(transform.position, aoeRange);
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                DamagePlayer(players[i]);
            }
        }
    }

    private void DamagePlayer(Network_Player player, Transform hitTransform = null)
    {
        // Other players in range are skipped here; only the local one is damaged.
        if (player.IsLocalPlayer)
        {
            network_Host.DamageEntity(player.Stats, hitTransform, damage, transform.position, Vector3.up, EntityType.Enemy);
        }
    }
}

/// <summary>
/// Network message carrying a stone's position as a serializable vector, taken when the message is
/// built.
/// </summary>
[System.Serializable]
public class Message_StoneDrop_Update : Message_NetworkBehaviour
{
    public SerializableVector3 Position;

    public Message_StoneDrop_Update(Messages type, MonoBehaviour_Network behaviour, StoneDrop stoneDrop) : base(type, behaviour)
    {
        Position = new SerializableVector3(stoneDrop.transform.position);
    }
}
