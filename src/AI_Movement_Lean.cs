/*
 * Rolls the transform about its local z axis in proportion to how much its yaw changed since the
 * previous frame, like banking into a turn. Running in LateUpdate lets it read the yaw after
 * movement code has turned the transform this frame. It then stores that yaw for the next frame.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class AI_Movement_Lean : MonoBehaviour {

    #region Variables
    [Title("How much can the transform lean on local Z axis?")]
    [SerializeField] float maxLeanAngle = 45;
    [Title("What is considered as max rotation delta?")]
    [SerializeField] float maxLeanDelta = 1;
    [Title("How fast to rotate towards the lean angle")]
    [SerializeField] float leanLerpSpeed = 1;

    [SerializeField, ReadOnly] float rotDelta;
    float previousRot;

    [SerializeField, ReadOnly] float targetLeanAngle;
    #endregion

    #region Unity Methods
    void LateUpdate()
    {
        // The shortest signed difference, so crossing 0/360 counts as the small turn it is.
        rotDelta = Mathf.DeltaAngle(previousRot, transform.eulerAngles.y);

        float absRot = Mathf.Abs(rotDelta);

        // A yaw change under a quarter degree per frame counts as none, so the lean eases back to
        // zero.
        if (absRot < 0.25f)
        {
            rotDelta = absRot = 0;
        }

        float normalizedAngle = Mathf.Clamp01(absRot / maxLeanDelta);
        targetLeanAngle = Mathf.Clamp(maxLeanAngle * normalizedAngle, 0, maxLeanAngle);

        // For example, with maxLeanAngle 45 and maxLeanDelta 1, a yaw change of +0.5 degrees this
        // frame gives 22.5, which is flipped to -22.5. Positive yaw leans to negative z and
        // negative yaw to positive z.
        if (rotDelta > 0)
            targetLeanAngle = targetLeanAngle * -1;

        Vector3 rot = this.transform.localEulerAngles;
        // LerpAngle takes the short way around, since localEulerAngles reports roll from 0 to 360
        // while the target can be negative.
        rot.z = Mathf.LerpAngle(rot.z, targetLeanAngle, Time.deltaTime * leanLerpSpeed);
        this.transform.localEulerAngles = rot;

        previousRot = this.transform.eulerAngles.y;
    }
    #endregion
}
