/*
 * Moves the raft each frame. On the host it drifts by driftVelocity unless an anchor is held; on
 * other machines it eases toward the pose from SetNetworkProperties. In both cases, the raft's own
 * transform is then copied from the collision manager's body.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The raft drifts with the current unless an anchor holds it. Its pose is the collision
/// manager's: the host moves it, the others follow the host's updates.
/// </summary>
public class Raft : MonoBehaviour
{
    [SerializeField] private RaftCollisionManager collisionManager;
    [SerializeField] private Vector3 driftVelocity = new Vector3(0.3f, 0f, 0f);
    [SerializeField] private float networkLerpSpeed = 5f;

    private readonly List<Transform> anchors = new List<Transform>();
    private Vector3 networkPosition;
    private float networkRotationY;

    public Vector3 Velocity { get; private set; }

    private void Awake()
    {
        ComponentManager<Raft>.Value = this;
        // Seeding the network pose from the body stops a non-host raft from easing toward the
        // origin before the first update arrives.
        networkPosition = collisionManager.transform.position;
        networkRotationY = collisionManager.transform.eulerAngles.y;
    }

    private void Update()
    {
        Transform body = collisionManager.transform;
        if (Dravelin_Network.IsHost)
        {
            anchors.RemoveAll(a => a == null);
            Velocity = anchors.Count > 0 ? Vector3.zero : driftVelocity;
            // With the default drift of 0.3 along x, one frame at 60 fps moves the body 0.005.
            body.position += Velocity * Time.deltaTime;
        }
        else
        {
            // Each frame closes deltaTime times networkLerpSpeed of the gap: about 0.083 at 60 fps
            // with the default speed of 5.
            body.position = Vector3.Lerp(body.position, networkPosition, Time.deltaTime * networkLerpSpeed);
            body.rotation = Quaternion.Lerp(body.rotation, Quaternion.Euler(0f, networkRotationY, 0f), Time.deltaTime * networkLerpSpeed);
        }
        transform.position = body.position;
        transform.rotation = body.rotation;
    }

    public void SetNetworkProperties(Message_Raft msg)
    {
        networkPosition = new Vector3(msg.xPos, 0f, msg.zPos);
        networkRotationY = msg.yRot;
    }

    public void AddAnchor(Transform anchor, bool stationary, GameObject anchorObject)
    {
        if (!anchors.Contains(anchor))
        {
            anchors.Add(anchor);
        }
    }

    public void RemoveAnchor(Transform anchor)
    {
        anchors.Remove(anchor);
    }
}
