/*
 * A pooled, networked arrow projectile. Shoot applies an impulse and records the shooter, and
 * Update then steers the arrow in flight. Once the arrow drops below the tracked water height,
 * Update switches it into a slow sinking state. OnCollisionEnter stops it on impact, but only the
 * shooter's client deals damage and sends a Message_Arrow_Hit, which other clients replay through
 * HandleHit. StopArrow is the shared end point: it freezes the body, swaps the physics collider
 * for the pickup collider and schedules the return to the pool, and OnDisable resets the per-shot
 * state so the object can be fired again.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class Arrow : MonoBehaviour_Network
{
    public PickupItem_Networked pickupItem;

    [SerializeField]
    private Rigidbody body;

    [SerializeField]
    private LayerMask attackMask;

    [SerializeField]
    private BoxCollider pickupCollider;

    [SerializeField]
    private BoxCollider physicsCollider;

    [SerializeField]
    private TrailRenderer trailRenderer;

    [SerializeField]
    private WaterFloatDravelin2 waterFloat;

    [SerializeField]
    private ParticleSystem underWaterParticles;

    [SerializeField]
    [EventRef]
    private string eventRef_hitSound;

    [EventRef]
    [SerializeField]
    private string eventRef_hitMarker;

    /// <summary>
    /// Shared by every arrow and filled lazily by the first Start that finds it null.
    /// </summary>
    private static Network_Host hostNetwork;

    public float shootForce = 100f;

    public float waterDrag = 10f;

    [SerializeField]
    private float removeTime = 10f;

    [SerializeField]
    private float damage = 1f;

    private Network_Player shootingPlayer;

    private Coroutine lateWaterCoroutine;

    /// <summary>
    /// Set on any frame spent above the water line, so only an arrow that came down from above gets
    /// a splash on entry.
    /// </summary>
    private bool hasBeenOverWater;

    /// <summary>
    /// Set by LateWaterHit; from then on Update moves the arrow by hand at 1 unit per second
    /// instead of using physics.
    /// </summary>
    private bool sink;

    /// <summary>
    /// Set by StopArrow; once true, Update does nothing.
    /// </summary>
    private bool hitSomething;

    private void Start()
    {
        if (hostNetwork == null)
        {
            hostNetwork = ComponentManager<Network_Host>.Value;
        }
    }

    private void Update()
    {
        if (hitSomething)
        {
            return;
        }
        if (sink)
        {
            base.transform.position += Vector3.down * Time.deltaTime;
            // Each frame turns the arrow a fraction of Time.deltaTime * 0.3 toward pointing down,
            // about 0.5% of the remaining angle at 60 fps.
            base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(Vector3.down), Time.deltaTime * 0.3f);
        }
        else
        {
            // Skips arrows that are still or kinematic, which covers arrows not yet shot and those
            // frozen by StopArrow or LateWaterHit.
            if (!(body.velocity != Vector3.zero) || body.isKinematic)
            {
                return;
            }
            // waterFloat.PrevYPos is the water height, so this branch runs while the arrow is
            // submerged: drag goes to waterDrag, gravity is turned off and the arrow is pushed
            // down by hand at 0.5 units per second.
            if (base.transform.position.y <= waterFloat.PrevYPos)
            {
                body.drag = waterDrag;
                body.useGravity = false;
                base.transform.position += Vector3.down * Time.deltaTime * 0.5f;
                base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(Vector3.down), Time.deltaTime * 0.3f);
                // The timer starts only once per dive; if the arrow surfaces within the second,
                // the else branch cancels it so the next dive starts a fresh one.
                if (lateWaterCoroutine == null)
                {
                    lateWaterCoroutine = StartCoroutine(LateWaterHit());
                    if (hasBeenOverWater)
                    {
                        ParticleManager.PlaySystem("WaterSplash_Hook", base.transform.position, Quaternion.LookRotation(Vector3.up), true);
                    }
                }
                if (base.transform.parent != null)
                {
                    base.transform.SetParent(null);
                }
                if (trailRenderer != null)
                {
                    trailRenderer.enabled = false;
                }
                if (underWaterParticles != null && !underWaterParticles.isPlaying)
                {
                    underWaterParticles.Play();
                }
            }
            else
            {
                if (lateWaterCoroutine != null)
                {
                    StopCoroutine(lateWaterCoroutine);
                    lateWaterCoroutine = null;
                }
                body.drag = 0f;
                body.useGravity = true;
                // Points the arrow along its flight path while it is above water.
                base.transform.rotation = Quaternion.LookRotation(body.velocity);
                hasBeenOverWater = true;
                if (trailRenderer != null)
                {
                    trailRenderer.enabled = true;
                }
                if (underWaterParticles != null && underWaterParticles.isPlaying)
                {
                    underWaterParticles.Stop();
                }
            }
        }
    }

    private void OnDisable()
    {
        if (trailRenderer != null)
        {
            trailRenderer.enabled = true;
        }
        if (underWaterParticles != null)
        {
            underWaterParticles.Stop();
        }
        // Clears every per-shot flag and physics setting and cancels any pending Remove or
        // LateWaterHit, so a pooled arrow starts its next shot fresh.
        pickupCollider.enabled = false;
        hasBeenOverWater = false;
        hitSomething = false;
        lateWaterCoroutine = null;
        sink = false;
        shootingPlayer = null;
        body.isKinematic = false;
        body.drag = 0f;
        body.useGravity = true;
        StopAllCoroutines();
        PickupObjectManager.StopTrackingPickup(pickupItem);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Being kinematic means the arrow has already stopped, and a null shooter means it was
        // never shot or has been reset by OnDisable.
        if (body.isKinematic || shootingPlayer == null)
        {
            return;
        }
        Vector3 point = collision.contacts[0].point;
        Vector3 normal = collision.contacts[0].normal;
        if (Helper.ObjectIsOnLayer(collision.collider.gameObject, attackMask))
        {
            // Hits on the attack layers are resolved only by the shooter's client; elsewhere the
            // arrow is not stopped here and waits for HandleHit.
            if (!shootingPlayer.IsLocalPlayer)
            {
                return;
            }
            Network_Entity network_Entity = collision.collider.gameObject.GetComponent<Network_Entity>();
            if (network_Entity == null)
            {
                // Falls back to a parent lookup, so a collider on a child object still resolves to
                // its entity.
                network_Entity = collision.collider.gameObject.GetComponentInParent<Network_Entity>();
            }
            if (network_Entity != null)
            {
                hostNetwork.DamageEntity(network_Entity, collision.transform, damage, point, -base.transform.forward, EntityType.Player);
                StopArrow(normal, collision.collider.gameObject.transform, true);
                Message_Arrow_Hit message_Arrow_Hit = new Message_Arrow_Hit(Messages.Arrow_Hit, shootingPlayer, this, true);
                message_Arrow_Hit.parentIndex = (int)network_Entity.ObjectIndex;
                // The hit point is stored relative to the entity, so receivers can attach the
                // arrow at the same spot on that entity.
                message_Arrow_Hit.position = new SerializableVector3(network_Entity.transform.InverseTransformPoint(base.transform.position));
                if (Dravelin_Network.IsHost)
                {
                    shootingPlayer.Network.RPC(message_Arrow_Hit, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    shootingPlayer.SendP2P(message_Arrow_Hit, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            // Non-entity hits stop the arrow on any client that registers the collision, but only
            // the shooter broadcasts the hit.
            StopArrow(normal, collision.collider.transform, false);
            if (!shootingPlayer.IsLocalPlayer)
            {
                return;
            }
            Message_Arrow_Hit message_Arrow_Hit2 = new Message_Arrow_Hit(Messages.Arrow_Hit, shootingPlayer, this, false);
            if (Dravelin_Network.IsHost)
            {
                shootingPlayer.Network.RPC(message_Arrow_Hit2, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            else
            {
                shootingPlayer.SendP2P(message_Arrow_Hit2, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    private void StopArrow(Vector3 normal, Transform hit, bool hitEntity)
    {
        if (body.isKinematic)
        {
            return;
        }
        // Only the shooter's client parents the arrow here, because HandleHit has already placed
        // and parented it on the other clients. A null target, or one on the
        // projectile-obstruction layers, leaves the arrow in world space.
        if (shootingPlayer.IsLocalPlayer)
        {
            if (hit == null || Helper.ObjectIsOnLayer(hit.gameObject, LayerMasks.MASK_ProjectileObstruction))
            {
                base.transform.SetParent(null);
            }
            else
            {
                base.transform.SetParent(hit);
            }
            RuntimeManager.PlayOneShot(eventRef_hitMarker, base.transform.position);
        }
        hitSomething = true;
        physicsCollider.enabled = false;
        pickupCollider.enabled = true;
        // Making the body kinematic also makes any later StopArrow call return early.
        body.isKinematic = true;
        if (trailRenderer != null)
        {
            trailRenderer.enabled = false;
        }
        if (underWaterParticles != null)
        {
            underWaterParticles.Stop();
        }
        // Cancels the long fallback Remove from Shoot and any pending LateWaterHit, then schedules
        // the shorter removeTime, 10 s by default.
        StopAllCoroutines();
        StartCoroutine(Remove(removeTime));
        if (!hitEntity)
        {
            ParticleManager.PlaySystem("Particle_ProjectileHit", base.transform.position, Quaternion.LookRotation(normal), true);
        }
        RuntimeManager.PlayOneShot(eventRef_hitSound, base.transform.position);
    }

    private IEnumerator Remove(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        PoolManager.ReturnObject(base.gameObject);
    }

    private IEnumerator LateWaterHit()
    {
        yield return new WaitForSeconds(1f);
        // After one second under water the arrow freezes, becomes collectable and switches to the
        // manual sinking in Update.
        body.isKinematic = true;
        pickupCollider.enabled = true;
        if (underWaterParticles != null)
        {
            underWaterParticles.Stop();
        }
        sink = true;
    }

    private void EnablePhysicsCollider()
    {
        physicsCollider.enabled = true;
    }

    public void HandleHit(Message_Arrow_Hit msg)
    {
        // A parentIndex of -1 means a world-space position and 0 means GameManager.lockedPivot;
        // any other value is an entity index. If the entity cannot be found, the arrow keeps its
        // current parent and position.
        if (msg.parentIndex == -1)
        {
            base.transform.SetParent(null);
            base.transform.position = msg.position.Value;
        }
        else if (msg.parentIndex == 0)
        {
            base.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
            base.transform.localPosition = msg.position.Value;
        }
        else
        {
            Network_Entity entityFromIndex = Network_Host_Entities.GetEntityFromIndex((uint)msg.parentIndex);
            if (entityFromIndex != null)
            {
                base.transform.SetParent(entityFromIndex.transform);
                base.transform.localPosition = msg.position.Value;
            }
        }
        // msg.rotation serves as the hit normal, which aims the impact particles.
        StopArrow(msg.rotation.Value, base.transform.parent, msg.hitEntity);
    }

    public void Shoot(Vector3 force, Network_Player playerNetwork)
    {
        shootingPlayer = playerNetwork;
        body.AddForce(force, ForceMode.Impulse);
        // Schedules a fallback return to the pool at three times removeTime, on every shot of a
        // pooled arrow, so an arrow that never hits anything is still recycled. With removeTime
        // 10 that is 30 s. StopArrow cancels this and schedules the shorter removeTime instead.
        StartCoroutine(Remove(removeTime * 3f));
        // Only the shooter's client simulates collisions for this arrow; other clients learn about
        // its hit through HandleHit.
        if (!shootingPlayer.IsLocalPlayer)
        {
            physicsCollider.enabled = false;
        }
        else
        {
            physicsCollider.enabled = true;
        }
    }
}
