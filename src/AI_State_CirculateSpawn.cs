/*
 * Keeps an AI wandering around a home point. On entry it picks a random point within
 * circulationRadius of the spawn point. Each update it eases toward targetMovementSpeed, steers to
 * that point and picks a new one once within pointDistance. It also scans the remote player list
 * taken from the network component at Start, and switches to nextState when any living player is
 * within playerDistance. Subclasses override the point picker and the player check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Steamworks; 
using Sirenix.OdinInspector;

public class AI_State_CirculateSpawn : AI_State
{
    [SerializeField, TitleAttribute("What state to switch to when noticing a player")]
    private AI_State nextState;
    [TitleAttribute("A point to circulate around")]
    [SerializeField] protected Transform spawnPoint;
    [Title("References")]
    [SerializeField] protected AI_Movement movement;
    /// <summary>
    /// Left null when no network component exists at Start, and in that case PlayerIsWithinRange
    /// returns false.
    /// </summary>
    protected Dictionary<CSteamID, Network_Player> users;
    protected Vector3 targetPoint;
    private Vector3 startPosition;

    [TitleAttribute("Radius of which to notice a player")]
    [SerializeField] protected float playerDistance = 1;
    //circulation point
    [SerializeField]
    [TitleAttribute("Radius of which to change point")]
    private float pointDistance = 0.5f;
    [SerializeField]
    [TitleAttribute("Maximum distance from spawnpoint")]
    protected float circulationRadius = 1;

    [TitleAttribute("What speed to aim for when circulating")]
    [SerializeField] protected float targetMovementSpeed = 1f;

    /// <summary>
    /// Falls back to the position captured in Awake when no spawn point is assigned, so the AI
    /// circles where it first stood.
    /// </summary>
    public Vector3 SpawnPointPosition => (spawnPoint == null) ? startPosition : (spawnPoint.position);

    protected override void Awake()
    {
        base.Awake();

        startPosition = transform.position;
    }
    protected override void Start()
    {
        base.Start();

        var network = ComponentManager<Dravelin_Network>.Value;
        if (network != null)
            users = ComponentManager<Dravelin_Network>.Value.remoteUsers;
    }

    public override void UpdateState()
    {
        // Movement runs before the player check, so the AI still moves on the update in which it
        // switches state.
        Circulate();
        if (PlayerIsWithinRange())
        {
            stateMachine.ChangeState(nextState);
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        targetPoint = GetValidTargetPoint();
    }
    protected void Circulate()
    {
        movement.ChangeMovementSpeedTowards(targetMovementSpeed, 5f);
        movement.MoveLookObstruction(stateMachine.transform, targetPoint, movement.movementSpeed, movement.rotationSpeed);
        //check if we've arrived, then use new point
        float dist = Vector3.Distance(stateMachine.transform.position, targetPoint);
        if (dist < pointDistance)
        {
            targetPoint = GetValidTargetPoint();
        }
    }
    
    protected virtual bool PlayerIsWithinRange()
    {
        if (users != null)
        {
            // Returns on the first living player in range; null entries and dead players are
            // skipped.
            foreach (Network_Player user in users.Values)
            {
                if (user != null)
                {
                    if (user.PlayerScript.IsDead)
                    {
                        continue;
                    }

                    float dist = Vector3.Distance(stateMachine.transform.position, user.transform.position);

                    if (dist <= playerDistance)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    //Gets a point within the circulation radius
    protected virtual Vector3 GetValidTargetPoint()
    {
        // Random.insideUnitSphere yields a point in a unit sphere, so with radius 1 the candidate
        // lies up to 1 unit from the centre in any direction, height included.
        Vector3 newPoint = SpawnPointPosition + Random.insideUnitSphere * circulationRadius;

        // Tries up to 100 candidates; if none has clear vision, the last random point is returned
        // anyway.
        for (int i = 0; i < 100; i++)
        {
            //distance between the 2 points
            Vector3 dif = newPoint - stateMachine.transform.position;
            // The vision check is cut to 90% of the distance: a point 10 units away is checked
            // over 9 units.
            float dist = dif.magnitude * 0.9f;
            
            if (Helper.HasClearVision(stateMachine.transform.position, newPoint, movement.obstructionLayer, dist)) //is valid
                break;

            newPoint = SpawnPointPosition + Random.insideUnitSphere * circulationRadius;
        }

        return newPoint;
    }

}
