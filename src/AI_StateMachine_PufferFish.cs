/*
 * Pufferfish AI state machine that starts pickup tracking for its item and plays a blood effect on
 * every hit. It switches to the dead state once the networked entity reports death. On non-host
 * peers it disables lean movement, since the base machine only ticks states on the host.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_StateMachine_PufferFish : AI_StateMachine
{
    public AnimatorController animController;
    public AI_NetworkBehaviour_PufferFish networkBehaviour;
    public PickupItem pickupItem;
    [SerializeField]
    private AI_State state_dead;
    [Title("State references")]
    public AI_State_PufferFish_Explode state_explode;

    public override void Start()
    {
        base.Start();

        // Tracking starts only when both the pickup item and its network ID are set.
        if (pickupItem != null && pickupItem.networkID != null)
        {
            PickupObjectManager.StartTrackingPickup(pickupItem.networkID);
        }
        networkBehaviour.networkEntity.OnDamageTakenEvent += OnDamageTaken;

        if (!Dravelin_Network.IsHost)
        {
            GetComponent<AI_Movement_Lean>().enabled = false;
        }
    }



    private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        ParticleManager.PlaySystem("Blood_Spear", hitPoint, Quaternion.LookRotation(hitNormal), true);
        // The currentState check stops further hits on a dead fish from exiting and re-entering
        // the dead state.
        if (networkBehaviour.networkEntity.IsDead && currentState != state_dead)
        {
            ChangeState(state_dead);
        }
    }
}
