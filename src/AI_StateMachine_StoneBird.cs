/*
 * Stone bird AI state machine that adds landing animation hooks and a wandering fly-speed
 * animation parameter to the base machine. Like the pufferfish, it tracks its pickup item, plays
 * blood on hits and enters the dead state on death. On the host it listens to the landing state's
 * start and finish events and waits 15 seconds before the first fly-speed change. Other peers
 * disable lean movement. Each host tick runs the current state and then SetAnimFlySpeed.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_StateMachine_StoneBird : AI_StateMachine
{
    [Title("Stone bird settings")]
    public AI_NetworkBehaviour_StoneBird networkBehaviour;
    public AI_State_StoneBird_DropStone dropStoneState;
    public AI_State_Dead deadState;
    public AnimatorController animController;
    public PickupItem pickupItem;

    [ReadOnly]
    public Network_Player target;

    private float changeAnimFlySpeedDelay;
    private float changeAnimFlySpeedTimer;
    private float targetAnimflySpeed;
    private float flySpeed;

    public override void Start()
    {
        base.Start();

        if (pickupItem != null && pickupItem.networkID != null)
        {
            PickupObjectManager.StartTrackingPickup(pickupItem.networkID);
        }
        networkBehaviour.networkEntity.OnDamageTakenEvent += OnDamageTaken;

        if (Dravelin_Network.IsHost)
        {
            GetComponentInChildren<AI_State_AirLand_AwayFromPlayer>().OnStartLanding += OnStartLanding;
            GetComponentInChildren<AI_State_AirLand_AwayFromPlayer>().OnFinishedLanding += OnFinishedLanding;

            // The first random fly-speed change comes only after this 15-second delay has passed.
            changeAnimFlySpeedDelay = 15f;
        }
        else
        {
            GetComponent<AI_Movement_Lean>().enabled = false;
        }
    }

    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();

        // Runs after the state update, so it only happens on the host like the rest of
        // UpdateStateMachine.
        SetAnimFlySpeed();
    }

    private void OnStartLanding()
    {
        animController.SetTrigger("Break");
        animController.SetFloat("FlySpeed", 1f);
        // Resetting the timer with the full 15-second delay holds off any random fly-speed change
        // for that long after a landing starts.
        changeAnimFlySpeedTimer = 0f;
        changeAnimFlySpeedDelay = 15f;
    }

    private void OnFinishedLanding()
    {
        animController.SetBool("Flying", false);

        // The returned transform is stored in a local and not used further.
        Transform sand = ParticleManager.PlaySystem("Vulture_Land", base.transform.position, Quaternion.Euler(Vector3.up), true).transform;
    }

    private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        ParticleManager.PlaySystem("Blood_Spear", hitPoint, Quaternion.LookRotation(hitNormal), true);
        if (currentState != deadState && networkBehaviour.networkEntity.IsDead)
        {
            ChangeState(deadState);
        }
    }

    private void SetAnimFlySpeed()
    {
        // After each random delay of 7.5 to 15 seconds, a new target between 0 and 1 is picked.
        changeAnimFlySpeedTimer += Time.deltaTime;
        if (changeAnimFlySpeedTimer >= changeAnimFlySpeedDelay)
        {
            changeAnimFlySpeedDelay = UnityEngine.Random.Range(7.5f, 15f);
            changeAnimFlySpeedTimer = 0f;
            targetAnimflySpeed = UnityEngine.Random.value;
        }
        // The parameter eases toward the target at one unit per second. Going from 0.2 to 0.8
        // takes 0.6 seconds, and once MoveTowards lands exactly on the target, SetFloat stops
        // being called.
        if (flySpeed != targetAnimflySpeed)
        {
            flySpeed = Mathf.MoveTowards(flySpeed, targetAnimflySpeed, Time.deltaTime);
            animController.SetFloat("FlySpeed", flySpeed);
        }
    }
}
