using UnityEngine;

/// <summary>
/// Marks a landmark that is an abandoned raft.
/// </summary>
public class RaftLandmark : MonoBehaviour
{
}
