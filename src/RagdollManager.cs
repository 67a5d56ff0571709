using UnityEngine;

/// <summary>
/// The body parts of a creature, held by its animation until the ragdoll takes over.
/// </summary>
public class RagdollManager : MonoBehaviour
{
    [SerializeField] private Rigidbody[] bodies;

    public void SetRagdollState(bool state, Vector3 force)
    {
        foreach (Rigidbody body in bodies)
        {
            body.isKinematic = !state;
            if (state)
            {
                body.AddForce(force, ForceMode.Impulse);
            }
        }
    }
}
