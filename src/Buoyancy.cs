using UnityEngine;

/// <summary>
/// Marks the raft's floating body.
/// </summary>
public class Buoyancy : MonoBehaviour
{
}
