/*
 * Networked block that lets a player drop and weigh a stationary anchor hung on a spring joint and
 * rope. Interacting leads to Use, which starts DropAnchor or WeighAnchor, and Update then
 * lengthens or shortens the joint's minimum distance each frame. A drop ends in OnAnchorHit,
 * either from the Anchor trigger or when the body sinks below the ocean bottom. The anchor then
 * becomes kinematic and unparented, and the host broadcasts its pose and joint length. The flags
 * atBottom, droppingAnchor, weighingAnchor and canUse hold the state shared by these paths.
 */
using UnityEngine;
using FMODUnity;
using Steamworks;
using Sirenix.OdinInspector;

public class Anchor_Stationary : MonoBehaviour_Network
{
    [SerializeField]
    private Anchor anchor;
    [SerializeField]
    private Rigidbody anchorBody;
    [SerializeField]
    private SpringJoint joint;
    [SerializeField]
    private Rope rope;
    /// <summary>
    /// Joint length added per second while dropping.
    /// </summary>
    [SerializeField]
    private float dropSpeed = 1f;
    /// <summary>
    /// Joint length removed per second while weighing.
    /// </summary>
    [SerializeField]
    private float weighSpeed = 1f;

    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Transform ropeConnectionPoint;
    [SerializeField]
    private Transform usePoint;

    [SerializeField, Title("FMOD")]
    private StudioEventEmitter eventEmitter_WeighLoop;

    private DisplayTextManager displayTextManager;
    private Raft raft;
    private bool atBottom;
    private bool droppingAnchor;
    private bool weighingAnchor;
    /// <summary>
    /// Cleared when Use starts and set again when the anchor settles or is fully weighed, so a
    /// second interaction is blocked while one is running.
    /// </summary>
    private bool canUse = true;
    private Dravelin_Network network;

    public bool AtBottom
    {
        get { return atBottom; }
        set { atBottom = value; }
    }
    public bool CanUse
    {
        get { return canUse; }
        set { canUse = value; }
    }
    public bool DroppingAnchor
    {
        get { return droppingAnchor; }
        set { droppingAnchor = value; }
    }
    public float JointDistance
    {
        get { return joint.minDistance; }
        // Writes go straight to the spring joint, so they change how far the anchor can hang.
        set { joint.minDistance = value; }
    }
    public Rope Rope
    {
        get { return rope; }
    }
    public Transform RopeConnectionPoint
    {
        get { return ropeConnectionPoint; }
    }


    private void Start()
    {
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
        network = ComponentManager<Dravelin_Network>.Value;
        raft = ComponentManager<Raft>.Value;
        // OnDestroy unsubscribes this handler again.
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
    }

    public void OnBlockPlaced()
    {
        rope.autoTileMaterial = true;
        // Moves the anchor body off this block onto the block's parent, so it is no longer a child
        // of the block.
        anchorBody.transform.SetParent(transform.parent);
    }

    private void OnDestroy()
    {
        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;

        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }
        // The host added the anchor to the raft when it dropped, the others when they heard it
        // settled, so every peer removes it. An anchor still dropping counts, because DropAnchor
        // registers it immediately.
        if (atBottom || droppingAnchor)
        {
            if (raft != null && anchor != null)
            {
                raft.RemoveAnchor(anchor.transform);
            }
        }

        if (anchorBody != null)
        {
            // The body is destroyed explicitly because after reparenting it may no longer be under
            // this block's hierarchy.
            Destroy(anchorBody.gameObject);
        }
    }

    private void Update()
    {
        if (droppingAnchor)
        {
            DroppingUpdate();
        }
        if (weighingAnchor)
        {
            WeighUpdate();
        }

        // The rope endpoints are refreshed every frame on every peer, whatever the anchor's state.
        rope.SetPosition(0, anchorBody.transform);
        rope.SetPosition(1, ropeConnectionPoint);
    }

    private void OnMouseOver()
    {
        // The prompt shows only while the anchor can be used and the local player is within use
        // distance. Otherwise all display texts are hidden.
        if (canUse && Helper.LocalPlayerIsWithinDistance(usePoint.position, Player.UseDistance))
        {
            // Once the anchor is at the bottom, the prompt offers weighing instead of dropping.
            string term = atBottom ? "Game/WeighAnchor" : "Game/DropAnchor";
            displayTextManager.ShowText(Helper.GetTerm(term, true), MyInput.Keybinds["Interact"].MainKey, 0, true);

            if (MyInput.GetButtonDown("Interact"))
            {
                if (Dravelin_Network.IsHost)
                {
                    // The host sends the use message to the other peers and applies it locally. A
                    // client only sends it to the host and changes nothing itself at this point.
                    network.RPC(new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    Use();
                }
                else
                {
                    network.SendP2P(network.HostID, new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            displayTextManager.HideDisplayTexts();
        }
    }

    private void OnMouseExit()
    {
        displayTextManager.HideDisplayTexts();
    }

    public Transform GetAnchorTransform()
    {
        return anchorBody.transform;
    }

    public Rigidbody GetAnchorBody()
    {
        return anchorBody;
    }
    public Anchor GetAnchor()
    {
        return anchor;
    }

    private void Use()
    {
        canUse = false;
        if (atBottom)
        {
            WeighAnchor();
        }
        else
        {
            DropAnchor();
        }
    }

    private void DroppingUpdate()
    {
        float distance = Vector3.Distance(ropeConnectionPoint.position, anchorBody.position);
        float target = 2f;
        // Winch speed follows the rope length: a distance of 10 gives anim speed 1 and sound 0.5,
        // and 20 or more is clamped to 2 and 1.
        float animSpeed = Mathf.Clamp(distance * 0.1f, 0f, target);
        SetAnimSpeed(animSpeed, animSpeed / target);

        // Increasing the spring's minimum distance lets the body fall further.
        joint.minDistance += dropSpeed * Time.deltaTime;

        // Sinking below the ocean bottom counts as a hit, so a drop that touches nothing still
        // ends.
        if (anchorBody.position.y < GameManager.OceanBottom)
        {
            OnAnchorHit();
            return;
        }
    }

    private void WeighUpdate()
    {
        // For example, from a length of 5 at weighSpeed 1, the anchor is up after about 5 seconds.
        // Then the anchor becomes usable again and the winch stops.
        if (joint.minDistance > 0)
        {
            joint.minDistance -= weighSpeed * Time.deltaTime;
            if (joint.minDistance <= 0)
            {
                weighingAnchor = false;
                canUse = true;
                atBottom = false;
                SetAnimSpeed(0, 0);
                return;
            } 
        }
    }

    private void DropAnchor()
    {
        if (Dravelin_Network.IsHost)
        {
            // Only the host registers the anchor when the drop starts. Other peers register it
            // when the settled create message arrives in Deserialize.
            raft.AddAnchor(anchor.transform, true, gameObject);
        }
        droppingAnchor = true;
        // While dropping, the body is parented to the raft so it moves with it until OnAnchorHit
        // unparents it.
        anchorBody.transform.SetParent(raft.transform);
        SetAnimSpeed(0, 0);
    }

    private void WeighAnchor()
    {
        // Every peer removes it: the others registered it when it settled.
        raft.RemoveAnchor(anchor.transform);
        weighingAnchor = true;
        atBottom = false;
        // The body turns non-kinematic again so the shrinking joint can pull it up, and it goes
        // back under the block's parent.
        anchorBody.isKinematic = false;
        anchorBody.transform.SetParent(transform.parent);
        // A negative anim speed runs the winch backward, and the sound value of 0.25 keeps the
        // loop playing.
        SetAnimSpeed(-0.5f, 0.25f);
    }

    private void SetAnimSpeed(float animSpeed, float soundSpeed)
    {
        anim.SetFloat("Speed", animSpeed);
        eventEmitter_WeighLoop.SetParameter("velocity", soundSpeed);
        // The loop starts for a soundSpeed above 0 and stops only at exactly 0. A negative value
        // leaves the play state unchanged.
        if (soundSpeed == 0f && eventEmitter_WeighLoop.IsPlaying())
        {
            eventEmitter_WeighLoop.Stop();
        }
        else if (soundSpeed > 0f && !eventEmitter_WeighLoop.IsPlaying())
        {
            eventEmitter_WeighLoop.Play();
        }
    }

    // Called from the anchor class when its trigger hits something, or when the anchor sinks below the ocean bottom
    public void OnAnchorHit()
    {
        // The guard makes later hits after settling change nothing locally, but the host still
        // re-broadcasts the current state on every call.
        if (!atBottom && droppingAnchor)
        {
            SetAnimSpeed(0f, 0f);
            droppingAnchor = false;
            // A settled anchor is kinematic and has no parent, so it stays fixed in the world
            // while the raft moves.
            anchorBody.isKinematic = true;
            anchorBody.transform.SetParent(null);
            canUse = true;
            atBottom = true;
        }

        if (network != null && Dravelin_Network.IsHost)
        {
            network.RPC(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, this, anchorBody.transform, atBottom, joint.minDistance), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    private void OnWorldShift(Vector3 shift)
    {
        // Only an unparented, settled body needs shifting, because a parented one follows its
        // parent.
        if (anchorBody != null && anchorBody.transform.parent == null)
        {
            anchorBody.transform.position -= shift;
        }
    }


    public override RGD Serialize_Save()
    {
        // The save record is built from this object's Block component and this anchor.
        return new RGD_AnchorStationary(RGDType.Block_AnchorStationary, GetComponent<Block>(), this);
    }

    public override void Serialize_Create()
    {
        // Only create the anchor if it is on the bottom. 
        if (atBottom)
        {
            // New peers get the settled pose and joint length. An anchor in any other state sends
            // nothing.
            AddMessage(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, this, anchorBody.transform, true, joint.minDistance));
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.StationaryAnchorCreate:
                Message_StationaryAnchorCreate anchorMessage = msg as Message_StationaryAnchorCreate;
                // A create message that is not at the bottom changes nothing.
                if (anchorMessage.atBottom)
                {

                    SetAnimSpeed(0f, 0f);
                    atBottom = true;
                    canUse = true;
                    droppingAnchor = false;
                    anchorBody.isKinematic = true;
                    anchorBody.transform.SetParent(null);
                    // Pose and joint length are copied from the sender, so every peer shows the
                    // same anchor position and rope length.
                    anchorBody.transform.position = anchorMessage.Position;
                    anchorBody.transform.eulerAngles = anchorMessage.Rotation;
                    rope.SetPosition(0, anchorBody.transform);
                    rope.SetPosition(1, ropeConnectionPoint);
                    joint.minDistance = anchorMessage.jointDistance;
                    // If Start has not cached the raft yet, it is looked up here.
                    if (raft == null)
                    {
                        raft = ComponentManager<Raft>.Value;
                    }
                    if (raft != null)
                    {
                        raft.AddAnchor(anchorBody.transform, true, gameObject);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Null, Stationary anchor deserialize 'raft' reference is null");
                    }
                }
                // The create case returns false whether or not it was applied.
                return false;
            case Messages.StationaryAnchorUse:
                // The host ignores use requests while an operation is running. Clients always
                // apply them.
                if (Dravelin_Network.IsHost && !canUse)
                {
                    return false;
                }
                Use();
                return true;
            default:
                return false;
        }
    }
}

/// <summary>
/// Carries the anchor's world position, its euler angles in degrees, the at-bottom flag and the
/// joint length.
/// </summary>
[System.Serializable]
public class Message_StationaryAnchorCreate : Message_NetworkBehaviour
{
    public bool atBottom;
    public float jointDistance;
    

    //Position
    private float xPos;
    private float yPos;
    private float zPos;

    //Rotation
    private float xRot;
    private float yRot;
    private float zRot;

    public Message_StationaryAnchorCreate(Messages type, MonoBehaviour_Network behaviour, Transform anchor, bool atBottom, float jointDistance) : base(type, behaviour)
    {
        Position = anchor.position;
        Rotation = anchor.eulerAngles;
        this.atBottom = atBottom;
        this.jointDistance = jointDistance;
    }

    public Vector3 Position
    {
        get { return new Vector3(xPos, yPos, zPos); }
        set
        {
            xPos = value.x;
            yPos = value.y;
            zPos = value.z;
        }
    }
    public Vector3 Rotation
    {
        get { return new Vector3(xRot, yRot, zRot); }
        set
        {
            xRot = value.x;
            yRot = value.y;
            zRot = value.z;
        }
    }
}
