using UnityEngine;

/// <summary>
/// The raft's body in the water; the raft's pose is read from here.
/// </summary>
public class RaftCollisionManager : MonoBehaviour
{
    private void Awake()
    {
        ComponentManager<RaftCollisionManager>.Value = this;
    }

    public void Initialize()
    {
        Raft raft = ComponentManager<Raft>.Value;
        transform.position = raft.transform.position;
        transform.rotation = raft.transform.rotation;
    }
}
