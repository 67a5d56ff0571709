/*
 * Flies an AI to a ground point and lands on it. Far from landPosition it speeds up toward
 * landMovementSpeed and steers around obstacles. Within startLandDistance it moves straight to the
 * point while levelling out, and at 0.1 units it snaps there, stops and switches to nextState.
 * SetRandomLandPosition chooses the point beforehand by sampling nearby ground, and callers learn
 * of the phases through OnStartLanding and OnFinishedLanding.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Steamworks;

public class AI_State_AirLand : AI_State
{
    public Action OnStartLanding;
    public Action OnFinishedLanding;

    [Title("What state to switch to when landing is complete")]
    [SerializeField] AI_State nextState;

    #region Variables
    [Title("References")]
    [SerializeField] AI_Movement movement; 

    [HideInInspector, Title("LandSettings")] public Vector3 landPosition = Vector3.zero;
    [SerializeField, Tooltip("Distance away from landpos to initiate landing")] float startLandDistance = 3;
    [SerializeField, Tooltip("Slow down when reaching land distance")] bool breakWhenLanding;
    [SerializeField, ShowIf("breakWhenLanding", true)] float breakSpeed = 3f;
    [SerializeField] Interval_Float landPosDistance;
    /// <summary>
    /// Compared with the hit normal's y, which is the cosine of the slope, so 0.5 accepts slopes up
    /// to 60 degrees.
    /// </summary>
    [SerializeField, MinValue(0), MaxValue(1), Tooltip("1f is ground up and 0f is straight of a wall")] float minValidAngle =0.5f;
    [Tooltip("How fast to rotate to horizon direction when landing")]
    [SerializeField] float landRotationSpeed = 3f;
    [SerializeField] float landMovementSpeed = 25f;


    [ReadOnly]
    public bool landing, fullyLanded;

    #endregion

    private void OnDrawGizmos()
    {
        if (active)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(landPosition, 0.5f);
            Gizmos.DrawLine(stateMachine.transform.position, landPosition);
        }
    }

    /// <summary>
    /// Clears both flags so a fresh entry fires OnStartLanding again when the bird comes within
    /// range.
    /// </summary>
    public override void EnterState()
    {
        base.EnterState();
        landing = false;
        fullyLanded = false;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        float distance = Vector3.Distance(stateMachine.transform.position, landPosition);

        bool switchLand = distance <= startLandDistance;
        // Fires only on the frame the bird comes within range. Since landing is recomputed from
        // distance every frame, leaving the range and coming back fires it again.
        if (switchLand && !landing && OnStartLanding != null)
        {
            OnStartLanding();
        }
        landing = switchLand;

        if (landing)
        {
            Vector3 direction = landPosition - stateMachine.transform.position;
            // Flattened so the bird faces along the horizon while it descends. Directly above the
            // point this vector is zero, and LookDirection leaves the rotation alone.
            direction.y = 0;

            // Move stops exactly on the point, so the 0.1 check below is reached rather than
            // overshot.
            movement.Move(stateMachine.transform, landPosition, movement.movementSpeed);
            movement.LookDirection(stateMachine.transform, direction, landRotationSpeed);

            if (distance <= 0.1f)
            {
                fullyLanded = true; 
                movement.movementSpeed = 0;
                // Snaps onto the point and changes state before raising the event, so listeners
                // see the bird already landed and in nextState. The return skips the rest of this
                // update.
                stateMachine.transform.position = landPosition;
                stateMachine.ChangeState(nextState);
                if (OnFinishedLanding != null) OnFinishedLanding();
                return;
            }
            else if (breakWhenLanding)
            {
                movement.ChangeMovementSpeedTowards(0.2f, breakSpeed);
            }
        }
        else
        {
            // Raises the speed toward landMovementSpeed by 10 units per second each second.
            movement.ChangeMovementSpeedTowards(landMovementSpeed, 10);

            movement.MoveLookObstruction(stateMachine.transform, landPosition, movement.movementSpeed, movement.rotationSpeed);
        }
    }

    /// <summary>
    /// Tries to set a random land position
    /// </summary>
    /// <returns>True if success</returns>
    public virtual bool SetRandomLandPosition()
    {
        // Makes up to 200 tries, and after 200 misses landPosition keeps its old value. Each try
        // offsets by insideUnitSphere times a random radius between minValue plus 1 and maxValue,
        // so the horizontal offset can still fall under the minimum and be rejected below.
        for (int i = 0; i < 200; i++)
        {
            //generate random position we wanna land at
            Vector3 rndPoint = stateMachine.transform.position + UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(landPosDistance.minValue + 1, landPosDistance.maxValue);

            //set our land position X and Z equal to generated position to raycast downwards and find terrain, ignoring vertical distance
            Vector3 landPosition = new Vector3(rndPoint.x, stateMachine.transform.position.y, rndPoint.z);

            //raycast downwards
            RaycastHit hit;

            // Casts straight down from the bird's own height for 1000 units, ignoring triggers.
            bool success = Physics.Raycast(landPosition, Vector3.down, out hit, 1000, movement.obstructionLayer, QueryTriggerInteraction.Ignore);

            if (!success) continue;

            Debug.DrawRay(landPosition, Vector3.down * 1000, Color.magenta, 5);

            //calculate distance between hit and our position, ignoring Y axis
            float distanceHit = Vector3.Distance(new Vector3(hit.point.x, stateMachine.transform.position.y, hit.point.z), stateMachine.transform.position);

            // Rejects ground at or below a height of 1, and points within landPosDistance.minValue
            // of the bird horizontally.
            if(hit.point.y <= 1 || distanceHit <= landPosDistance.minValue)
            {
                continue;
            }

            //check if hit normal is more than minValidAngle, meaning that the hitpoint is valid and wont be on a steep wall
            if (hit.normal.y < minValidAngle)
            {
                continue;
            }

            //raycast towards hit.point to check if there are obstruction on the way
            Vector3 direction = hit.point - stateMachine.transform.position;

            // Checks only 80 percent of the way so the landing surface itself is not counted as an
            // obstruction.
            bool b = Physics.Raycast(stateMachine.transform.position, direction.normalized, direction.magnitude * 0.8f, movement.obstructionLayer);
            if (b)
            {
                Debug.DrawRay(stateMachine.transform.position, direction * 0.8f, Color.red, 5);
                continue;
            }

            Debug.DrawRay(stateMachine.transform.position, direction * 0.8f, Color.green, 5);

            //set land position as hit point
            this.landPosition = hit.point;

            //return success
            return true;
        }

        return false;
    }
}
