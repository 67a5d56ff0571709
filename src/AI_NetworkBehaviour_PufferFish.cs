/*
 * Keeps a puffer fish in step across the network. The host sends the position and Euler angles of
 * the state machine's transform as an update message, and remote clients store them and ease the
 * transform toward them each frame. It also handles the host's explode and remove messages. Awake
 * seeds the stored pose from the current transform, so clients do not drift toward the origin
 * before the first update arrives.
 */
using Steamworks;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_NetworkBehaviour_PufferFish : AI_NetworkBehaviour
{
    public AI_StateMachine_PufferFish stateMachinePufferFish;

    [SerializeField, Title("Network lerp settings")]
    float positionLerpSpeed = 1;
    [SerializeField]
    float rotationLerpSpeed = 1;

    Vector3 networkPosition, networkEuler;

    private void Awake()
    {
        networkPosition = stateMachinePufferFish.transform.position;
        networkEuler = stateMachinePufferFish.transform.eulerAngles;
    }

    protected override void UpdateRemoteclient()
    {
        base.UpdateRemoteclient();

        //position
        stateMachinePufferFish.transform.position = Vector3.Lerp(stateMachinePufferFish.transform.position ,networkPosition, Time.deltaTime * positionLerpSpeed);
        // Lerp by Time.deltaTime times the speed closes that fraction of the gap each frame, about
        // 1.7 percent at 60 fps with speed 1. The pose therefore approaches the last update
        // smoothly and never overshoots it.
        stateMachinePufferFish.transform.rotation = Quaternion.Lerp(stateMachinePufferFish.transform.rotation, Quaternion.Euler(networkEuler), Time.deltaTime * rotationLerpSpeed);
    }

    public override void Serialize_Update()
    {
        // Sent each network tick; clients lerp towards this pose in UpdateRemoteclient.
        AddMessage(new Message_PufferFish_Update(Messages.Update, this, stateMachinePufferFish.transform));
    }

    /// <summary>
    /// Each case casts msg to the message class its type carries. Removal drops the entity from the
    /// host list before destroying this object. Every path returns false.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Update:
                Message_PufferFish_Update m_update = (Message_PufferFish_Update)msg;
                networkPosition = m_update.Position.Value;
                networkEuler = m_update.Euler.Value;

                break;

            case Messages.PufferFish_Explode:

                Message_NetworkBehaviour_Vector3 m_direction = (Message_NetworkBehaviour_Vector3)msg;
                stateMachinePufferFish.state_explode.Explode(m_direction.Vector.Value);

                break;

            case Messages.RemoveNetworkBehaviour:

                Network_Host_Entities.RemoveNetworkEntity(networkEntity);
                Destroy(this.gameObject);

                break;
        }

        return false;
    }
}

[System.Serializable]
public class Message_PufferFish_Update : Message_NetworkBehaviour
{
    /// <summary>
    /// Euler angles are sent rather than a quaternion, and the receiver rebuilds the rotation with
    /// Quaternion.Euler.
    /// </summary>
    public SerializableVector3 Position, Euler;

    public Message_PufferFish_Update(Messages type, MonoBehaviour_Network behaviour, Transform pufferFish) : base(type, behaviour)
    {
        Position = new SerializableVector3(pufferFish.position);
        Euler = new SerializableVector3(pufferFish.eulerAngles);
    }
}
