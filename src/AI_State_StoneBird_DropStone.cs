/*
 * Flies the stone bird to a point altitudeAbovePlayer above its target and drops the carried stone
 * once near it, then returns to circling. The bird counts as near when it is within
 * dropDistanceFromPlayer of that point, either in full or on the horizontal plane. A stone counts
 * as carried while the stone model is active. DropStone spawns a falling stone and hides the
 * model; on the host it also starts the cooldown and tells the other players. The cooldown counts
 * down on the host each frame, whether or not this state is active, and CanDropStone gates the
 * circling state's switch into this state.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_StoneBird_DropStone : AI_State
{
    [SerializeField, Title("References")]
    private AI_State_CirculateSpawn_Air_StoneBird circulateState;
    [SerializeField] AI_Movement movement;
    AI_StateMachine_StoneBird stateMachineStoneBird;
    [SerializeField, Title("Drop stone settings")]
    private Transform stoneModel;
    [SerializeField]
    private StoneDrop stoneDropPrefab;
    [ReadOnly]
    [SerializeField] private float dropStoneTimer;
    [SerializeField]
    public float altitudeAbovePlayer = 15;
    [SerializeField]
    private float dropDistanceFromPlayer = .5f;
    [SerializeField]
    private float dropForce = 100;
    [SerializeField]
    private float dropStoneCooldown = 10;
    
    private Vector3 targetPoint;

    public bool HasStone => stoneModel.gameObject.activeInHierarchy;
    public bool CanDropStone => dropStoneTimer <= 0;
    public float AltitudeAbovePlayer => altitudeAbovePlayer;

    public float DropStoneTimer { get => dropStoneTimer; set => dropStoneTimer = value; }

    protected override void Awake()
    {
        base.Awake();

        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    /// <summary>
    /// Editor gizmo showing the current drop target while the state is active.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (active)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(targetPoint, 0.5f);
            Gizmos.DrawLine(stateMachine.transform.position, targetPoint);
        }
    }
    
    private void Update()
    {
        if (!Dravelin_Network.IsHost)
            return;


        if (dropStoneTimer > 0)
        {
            dropStoneTimer -= Time.deltaTime;
            // Example: with 0.01 left and a 0.02 second frame, the timer would reach -0.01 and is
            // set to 0.
            if (dropStoneTimer < 0)
                dropStoneTimer = 0;
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Without a target or a stone there is nothing to drop, so the bird goes back to circling.
        if (stateMachineStoneBird.target == null || !HasStone)
        {
            stateMachine.ChangeState(circulateState);
        }
        else
        {
            targetPoint = stateMachineStoneBird.target.transform.position;
            targetPoint.y += altitudeAbovePlayer;

            movement.ChangeMovementSpeedTowards(movement.defaultMovementSpeed, 5);
            movement.MoveLookObstruction(stateMachine.transform, targetPoint, movement.movementSpeed, movement.rotationSpeed);

            //check if we've arrived, drop if close
            float dist = Vector3.Distance(stateMachine.transform.position, targetPoint);
            // dist2 ignores height, so a drop also fires when the bird is over the player but not
            // yet at altitude: 8 units up and 0.3 across passes with the 0.5 default.
            float dist2 = Vector3.Distance(stateMachine.transform.position, new Vector3(targetPoint.x, stateMachine.transform.position.y, targetPoint.z));

            if (dist <= dropDistanceFromPlayer || dist2 <= dropDistanceFromPlayer)
            {
                // The stone starts at the carried model's height, above the target's x and z.
                DropStone(new Vector3(targetPoint.x, stoneModel.position.y, targetPoint.z));
                stateMachine.ChangeState(circulateState);
            }
        }
    }

    public void DropStone(Vector3 dropPosition)
    {
        var stone = Instantiate(stoneDropPrefab, dropPosition, Quaternion.identity);
        // ForceMode.Impulse changes the velocity at once by dropForce divided by the body's mass,
        // on top of gravity.
        stone.rigidBody.AddForce(Vector3.down * dropForce, ForceMode.Impulse);
        SetStoneModelState(false);

        stateMachineStoneBird.animController.SetBool("HasStone", false);
        if (Dravelin_Network.IsHost)
        {
            dropStoneTimer = dropStoneCooldown;
            Message_NetworkBehaviour_Vector3 msg = new Message_NetworkBehaviour_Vector3(Messages.StoneBird_DropStone, stateMachineStoneBird.networkBehaviour, dropPosition);
            stateMachineStoneBird.networkBehaviour.network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public void SetStoneModelState(bool state)
    {
        // HasStone reads this same object's activeInHierarchy, so this toggle is what turns
        // carrying on or off.
        if (stoneModel.gameObject.activeInHierarchy != state)
        {
            stoneModel.gameObject.SetActive(state);
        }
    }

    public override RGD_AI_State SaveState()
    {
        return new RGD_Stonebird_DropStone(this);
    }
}
