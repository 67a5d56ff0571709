/*
 * Network and save handling for the stone bird. The host sends its pose, whether it carries a
 * stone, and its animator parameters. Clients store the pose and ease toward it each frame, apply
 * the stone and animator state at once, and carry out stone drops and removals sent by the host.
 * Saving and restoring go through an RGD_Stonebird record built from and applied to this
 * behaviour.
 */
using Steamworks;
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_NetworkBehaviour_StoneBird : AI_NetworkBehaviour
{
    public AI_StateMachine_StoneBird stateMachineStoneBird;

    [SerializeField, Title("Network lerp settings")]
    float positionLerpSpeed = 1;
    [SerializeField]
    float rotationLerpSpeed = 1;

    Vector3 networkPosition, networkEuler;

    private void Awake()
    {
        networkPosition = stateMachineStoneBird.transform.position;
        networkEuler = stateMachineStoneBird.transform.eulerAngles;
    }

    protected override void UpdateRemoteclient()
    {
        base.UpdateRemoteclient();

        //position
        stateMachineStoneBird.transform.position = Vector3.Lerp(stateMachineStoneBird.transform.position, networkPosition, Time.deltaTime * positionLerpSpeed);
        // Same easing as the puffer fish: each frame covers Time.deltaTime times the speed of the
        // remaining gap, clamped so it cannot pass the target.
        stateMachineStoneBird.transform.rotation = Quaternion.Lerp(stateMachineStoneBird.transform.rotation, Quaternion.Euler(networkEuler), Time.deltaTime * rotationLerpSpeed);
    }

    #region NetworkBehaviour

    public override RGD Serialize_Save()
    {
        return new RGD_Stonebird(this);
    }

    public override void OnRestore(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
    {
        base.OnRestore(rgdNetworkBehaviour);

        // A record of any other type is ignored, leaving the bird as spawned.
        RGD_Stonebird _rgdStoneBird = rgdNetworkBehaviour as RGD_Stonebird;
        if (_rgdStoneBird == null) return;
        _rgdStoneBird.RestoreBird(this);
    }

    public override void Serialize_Update()
    {
        AddMessage(new Message_StoneBird_Update(Messages.Update, this, stateMachineStoneBird));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Update:
                Message_StoneBird_Update m_update = (Message_StoneBird_Update)msg;
                networkPosition = m_update.Position.Value;
                networkEuler = m_update.Euler.Value;

                // Stone and animator state are applied straight away, while the pose is only eased
                // in UpdateRemoteclient.
                m_update.OnDeserialize(stateMachineStoneBird);

                break;

            case Messages.StoneBird_DropStone:

                Message_NetworkBehaviour_Vector3 m_direction = (Message_NetworkBehaviour_Vector3)msg;
                // Passes on the vector sent by the host, so clients drop the stone with the host's
                // direction.
                stateMachineStoneBird.dropStoneState.DropStone(m_direction.Vector.Value);

                break;

            case Messages.RemoveNetworkBehaviour:

                // Removal unregisters the entity before destroying the object.
                Network_Host_Entities.RemoveNetworkEntity(networkEntity);
                Destroy(this.gameObject);

                break;
        }
        return false;
    }

    #endregion


}

[System.Serializable]
public class Message_StoneBird_Update : Message_NetworkBehaviour
{
    public SerializableVector3 Position, Euler;
    /// <summary>
    /// The anim_ fields copy animator parameters by name. The names used here and in OnDeserialize
    /// must exist on the bird's animator.
    /// </summary>
    public bool hasStone, anim_hasStone, anim_flying, anim_grabbingStone;
    public float anim_flySpeed;

    /// <summary>
    /// Everything is read at construction, so the message holds the host state at the moment it is
    /// queued.
    /// </summary>
    public Message_StoneBird_Update(Messages type, MonoBehaviour_Network behaviour, AI_StateMachine_StoneBird stoneBird) : base(type, behaviour)
    {
        Position = new SerializableVector3(stoneBird.transform.position);
        Euler = new SerializableVector3(stoneBird.transform.rotation.eulerAngles);
        hasStone = stoneBird.dropStoneState.HasStone;

        anim_hasStone = stoneBird.animController.GetBool("HasStone");
        anim_flying = stoneBird.animController.GetBool("Flying");
        anim_grabbingStone = stoneBird.animController.GetBool("GrabbingStone");
        anim_flySpeed = stoneBird.animController.GetFloat("FlySpeed");
    }

    public void OnDeserialize(AI_StateMachine_StoneBird stoneBird)
    {
        // Returns early on a null bird. The HasStone animator bool is taken from hasStone, the
        // same flag that shows or hides the stone model.
        if (stoneBird == null) return;
        stoneBird.dropStoneState.SetStoneModelState(hasStone);

        stoneBird.animController.SetBool("HasStone", hasStone);
        stoneBird.animController.SetBool("Flying", anim_flying);
        stoneBird.animController.SetBool("GrabbingStone", anim_grabbingStone);
        stoneBird.animController.SetFloat("FlySpeed", anim_flySpeed);
    }
}
