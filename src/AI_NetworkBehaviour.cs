/*
 * Base for networked AI. Each frame the host runs the network tick, while remote clients run
 * UpdateRemoteclient, which subclasses override to follow host data. It also announces its
 * creation to the host entity list with its position, and accepts the object, behaviour and entity
 * indexes assigned to it.
 */
using Steamworks;
using UnityEngine;


public class AI_NetworkBehaviour : MonoBehaviour_NetworkTick
{
    public AI_NetworkBehaviourType behaviourType;
    public Network_Entity networkEntity;

    [HideInInspector]
    public Dravelin_Network network;

    private void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
    }
    void Update ()
    {
        if (Dravelin_Network.IsHost)
        {
            UpdateHost();
        }
        else
        {
            UpdateRemoteclient();
        }
    }

    /// <summary>
    /// Empty hook for restoring from save data. Subclasses cast the record to their own type.
    /// </summary>
    public virtual void OnRestore(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
    {

    }

    public override void Serialize_Create()
    {
        base.Serialize_Create();

        AddMessage(new Message_HostEntities_CreateAINetworkBehaviour(
                Messages.HostEntities_CreateAINetworkBehaviour,
                ComponentManager<Network_Host_Entities>.Value,
                transform.position,
                this
            ));
    }

    /// <summary>
    /// networkEntity must be assigned, because its index is written here too.
    /// </summary>
    public void SetNetworkIndexes(uint objectIndex, uint behaviourIndex, uint entityObjectIndex)
    {
        this.ObjectIndex = objectIndex;
        this.BehaviourIndex = behaviourIndex;
        this.networkEntity.ObjectIndex = entityObjectIndex;
    }

    protected virtual void UpdateHost()
    {
        UpdateNetworkTick();
    }

    protected virtual void UpdateRemoteclient()
    {

    }
}
