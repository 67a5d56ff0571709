/*
 * Per-frame movement helpers for AI transforms, used by the AI states. They step a transform
 * toward a point or along its forward axis, turn it toward a target while keeping its roll, and
 * steer around obstacles found by physics casts against obstructionLayer. Every step is scaled by
 * Time.deltaTime, so speeds are rates per second and the methods are meant to be called once per
 * frame. The component also holds movementSpeed and rotationSpeed fields that states ramp up or
 * down and then pass back in as arguments.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_Movement : MonoBehaviour
{
    public bool debug = false;

    /// <summary>
    /// Ramps the stored movementSpeed toward target by at most speed units per second and never
    /// overshoots. For example, going from 2 toward 25 at speed 10 with a 0.02 s frame gives 2.2.
    /// </summary>
    public void ChangeMovementSpeedTowards(float target, float speed)
    {
        movementSpeed = Mathf.MoveTowards(movementSpeed, target, Time.deltaTime * speed);
    }

    /// <summary>
    /// Steps straight toward position without turning, and MoveTowards stops exactly on the point
    /// instead of passing it. The step length comes from the movementSpeed parameter, not the
    /// field.
    /// </summary>
    public void Move(Transform self, Vector3 position, float movementSpeed)
    {
        if (self == null) return;
        self.position = Vector3.MoveTowards(self.position, position, Time.deltaTime * movementSpeed);
    }

    public void MoveForward(Transform self, float movementSpeed)
    {
        if (self == null) return;

        self.position = self.position + self.forward * Time.deltaTime * movementSpeed;
    }

    /// <summary>
    /// Moves along the current facing first and turns afterwards, so the path curves toward
    /// position rather than heading straight for it.
    /// </summary>
    public void MoveLook(Transform self, Vector3 position, float movementSpeed, float rotateSpeed)
    {
        if (self == null) return;
        MoveForward(self, movementSpeed);
        Look(self, position, rotateSpeed);
    }

    #region Collision settings

    [Title("Collision settings")]
    public LayerMask obstructionLayer;

    /// <summary>
    /// Sampled with the normalized closeness of a front hit to give the pitch rate used to climb or
    /// dive away from it.
    /// </summary>
    [SerializeField] Interval_Float avoidCollisionSpeedFront;

    #endregion

    #region Speed settings

    [Title("Speed settings")]
    public float movementSpeed = 2f;
    public float defaultMovementSpeed = 2f;

    public float rotationSpeed = 2f;
    public float defaultRotationSpeed = 2f;

    [SerializeField, ShowIf("rotateFasterCloserToTarget", true)] float rotateFasterRange = 1f;
    [SerializeField] bool rotateFasterCloserToTarget;

    [SerializeField] float rayLengthSide = 2f;
    [SerializeField] float rayLengthFront = 3f;
    [Tooltip("Size of boxcast to check collision in front")]
    [SerializeField] float frontCollisionSize = 1f;
    [SerializeField] float avoidCollisionRotationSpeed = 10f;
    [Tooltip("If obstruction is infront, prefer turning upwards instead of downwards")]
    [SerializeField] bool turnUpFronCollision = true;

    #endregion

    /// <summary>
    /// Casts start two units behind the transform: a box of side frontCollisionSize straight ahead
    /// for rayLengthFront, and two rays angled half a unit to each side for rayLengthSide. With
    /// nothing ahead or at the sides it homes in with MoveLook. A side hit alone makes it fly
    /// straight on. A front hit pitches and yaws it away before it moves forward.
    /// </summary>
    public void MoveLookObstruction(Transform self, Vector3 position, float movementSpeed, float rotationSpeed)
    {
        if (self == null) return;

        Vector3 rayStart = self.position - self.forward * 2;

        RaycastHit hit;
        Vector3 boxSize = new Vector3(frontCollisionSize / 2, frontCollisionSize / 2, frontCollisionSize / 2);
        Vector3 sideLeft = self.position + self.forward - self.right * 0.5f;
        Vector3 sideRight = self.position + self.forward + self.right * 0.5f;

        bool frontCollision = Physics.BoxCast(rayStart, boxSize, self.forward, out hit, Quaternion.identity, rayLengthFront, obstructionLayer);

        // Read from the box cast before the side rays overwrite hit. A hit at distance 2.25 on a
        // length-3 cast gives 0.25, and a hit at the start gives 1. The value is only used when
        // frontCollision is true.
        float normalizedDistanceFromCollision = 1 - Mathf.Clamp01(hit.distance / rayLengthFront);

        bool leftCollision = Physics.Raycast(rayStart, sideLeft - self.position, out hit, rayLengthSide, obstructionLayer);
        bool rightCollision = Physics.Raycast(rayStart, sideRight - self.position, out hit, rayLengthSide, obstructionLayer);


        if (debug)
        {
            Debug.DrawLine(rayStart, rayStart + self.forward * rayLengthFront, frontCollision ? Color.red : Color.green);
            Debug.DrawLine(rayStart, rayStart + (sideLeft - self.position) * rayLengthSide, leftCollision ? Color.red : Color.green);
            Debug.DrawLine(rayStart, rayStart + (sideRight - self.position) * rayLengthSide, rightCollision ? Color.red : Color.green);
        }

        if (!frontCollision)
        {
            //if there are no other obstructions
            //No collision, go towards destination, no rotation handling
            if (!rightCollision && !leftCollision)
            {
                MoveLook(self, position, movementSpeed, rotationSpeed);
            }
            else
            {
                MoveForward(self, movementSpeed);
            }
        }
        else
        {
            // Pitches about the local x axis at a rate that grows as the obstacle gets closer. The
            // sign picks up or down according to turnUpFronCollision.
            self.Rotate(Vector3.right, Time.deltaTime * avoidCollisionSpeedFront.GetValueFromNormalized(normalizedDistanceFromCollision) * (turnUpFronCollision ? -1 : 1));

            //side collision handling
            //if left side is blocked, turn right
            if (leftCollision)
            {
                // Because the else branch turns as well, a front hit always adds some yaw, even
                // with neither side blocked.
                self.Rotate(Vector3.up, Time.deltaTime * avoidCollisionRotationSpeed);
            }
            else //otherwise turn left
            {
                self.Rotate(Vector3.up, -Time.deltaTime * avoidCollisionRotationSpeed);
            }

            MoveForward(self, movementSpeed);
        }
    }

    /// <summary>
    /// Rotate so that self is looking towards position
    /// </summary>
    /// <param name="self"></param>
    /// <param name="position"></param>
    /// <param name="rotateSpeed"></param>
    public void Look(Transform self, Vector3 position, float rotateSpeed)
    {
        if (self == null) return;
        // A target at the transform's own position normalizes to zero, which LookDirection
        // ignores.
        Vector3 dir = (position - self.position).normalized;

        // Within rotateFasterRange and facing more than 75 degrees away, the stored rotationSpeed
        // grows by 3 per second. Otherwise the field is set to a value lerped from rotateSpeed
        // toward defaultRotationSpeed. The turn made in this call uses the rotateSpeed argument,
        // so the change only matters to callers that pass rotationSpeed on later frames.
        if (rotateFasterCloserToTarget)
        {
            float distance = Vector3.Distance(position, self.position);
            float angle = Vector3.Angle(self.forward, dir);

            if (distance <= rotateFasterRange && angle > 75)
            {
                rotationSpeed = rotationSpeed + Time.deltaTime * 3;
            }
            else
            {
                rotationSpeed = Mathf.Lerp(rotateSpeed, defaultRotationSpeed, Time.deltaTime * 3);
            }
        }

        LookDirection(self, dir, rotateSpeed);
    }

    /// <summary>
    /// Rotate so that self is looking towards direction
    /// </summary>
    /// <param name="self"></param>
    /// <param name="direction"></param>
    /// <param name="rotateSpeed"></param>
    public void LookDirection(Transform self, Vector3 direction, float rotateSpeed)
    {
        // A zero direction has no LookRotation, so the transform is left as is.
        if (direction != Vector3.zero)
        {
            //keep local z euler same
            float z = self.rotation.eulerAngles.z;

            self.rotation = Quaternion.Slerp(self.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotateSpeed);
            // Slerp covers Time.deltaTime times rotateSpeed of the remaining turn each frame, for
            // example 0.04 at speed 2 and 0.02 s. The rotation is then rebuilt from the new pitch
            // and yaw with the roll read before the slerp, so turning never changes the z angle.
            self.rotation = Quaternion.Euler(self.rotation.eulerAngles.x, self.rotation.eulerAngles.y, z);
        }
    }
}
