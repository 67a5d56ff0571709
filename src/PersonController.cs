using System;
using UnityEngine;
using UltimateWater;
using Sirenix.OdinInspector;
using FMODUnity;

 [RequireComponent(typeof(CharacterController))]
public class PersonController : MonoBehaviour {


    public static Action<SubmersionState> CameraSubmersionAction;

    /// <summary>
    /// is player in the water or air
    /// </summary>
    private SubmersionState submersionState;

    /// <summary>
    /// movement settings
    /// </summary>
    [Title("Movement settings")]
    public float normalSpeed = 3.0f;
    public float sprintSpeed = 6.0f;
    public float swimSpeed = 2f;
    public float gravity = 20.0f;
    public float stopGravitySpeed = 5.0f;

    /// <summary>
    /// jump settings
    /// </summary>
    [Title("Jump settings")]
    public float jumpSpeed = 8.0f;
    [SerializeField] private float jumpCooldown = 0.3f; // how fast the player can jump after each other


    /// <summary>
    /// misc settings
    /// </summary>
    [Title("Crouch settings")]
    [SerializeField] private float crouchHeightCamera = 0.5f;
    [SerializeField] private float crouchSpeed = 1f;
    [SerializeField][Tooltip("Collider height is divided by this number")] private float crouchHeight = 2f;

    /// <summary>
    /// slope settings
    /// </summary>
    [SerializeField] private float minValidGroundAngle;

    /// <summary>
    /// networking settings
    /// </summary>
    [Title("Network settings")]
    public float network_movementLerpSpeed = 8f;
    public float network_rotationLerpSpeed = 10f;



    // FLAGS
    [Title("Flags")][Space(10)]
    public ControllerType controllerType;
    public bool moving = false; // has player input a movement key
    [LabelText("Min magnitute limit for moving flag")]public float moveMagLimit = 0.1f; // used by network, when input value becomes higher than this, moving is true
    public bool sprinting = false; // is player sprinting
    [ReadOnly][SerializeField] private float currentGroundAngle; // the angle of the ground -> used to determine if movement should be prevented because to steep slope
    [ReadOnly][SerializeField] private Vector3 groundAngle; // used to calculate the Slerp for smoothly rotation the character based on the angle of the ground -> when moving up and down slopes
    [ReadOnly] [SerializeField] private Vector3 groundPoint; // closest point to the ground -> used to calc the angle
    [MinValue(0.01f)]public float groundRayLength; // used to determine material of the ground
    public float downwardSlopeRayLength;
    public float submersionCameraOffset; // offset for the camera when camera is under water
    [ReadOnly][SerializeField] private bool recentlyJumped = false; // if player recently jumped -> In air
    [ReadOnly] public float yVelocity = 0;
    [HideInInspector] public bool justLanded = false;

    // SOUND
    [Title("FMOD")]
    [SerializeField][EventRef] private string eventRef_Jump = string.Empty;
    [SerializeField][EventRef] private string eventRef_LandGround = string.Empty;
    [SerializeField][EventRef] private string eventRef_LandWater = string.Empty;
    [SerializeField] private StudioEventEmitter eventEmitter_footstep; // used for footstep sound
    [SerializeField] private StudioEventEmitter eventEmitter_swim; // used for swim sound
    [SerializeField] private float stepDistance = 0.25f;
    [SerializeField] private float swimStepDistance = 0.25f;
    private FMOD.Studio.EventInstance eventInstance_jump;
    private FMOD.Studio.EventInstance eventInstance_land;
    private Vector3 lastPlayedFootstepPos;

    private Transform camTransform;
    private Transform buoyancyTransform; // transform of the GameObject that is the raft (used for buoyancy)
    private WaterCamera waterCamera; // camera of the player -> used to see if player is above or below the water
    [HideInInspector] public CharacterController controller;
    [HideInInspector] public WaterFloatDravelin2 waterFloatDravelin; // used to stick to the surface of water
    private Vector3 moveDirection = Vector3.zero;
    private Vector3 originalPlayerPivotPosition;

    // NETWORK
    private Vector3 networkPosition;
    private float networkRotationY;
    private float networkRotationX;
    private Network_Player playerNetwork;

    public bool climbing;
    public bool crouching;
    public Transform ladder;

    private float originalControllerColliderHeight;
    /// <summary>
    /// misc
    /// </summary>
    public float slopeMinDistance = 0.05f;


    // TRY to get wether player has a parent and that parent is the raft
    public bool HasRaftAsParent
    {
        get
        {
            // Reports whether the player is attached to the raft. This is false when the player
            // has no parent or when buoyancyTransform is still unset.
            if(transform == null || transform.parent == null)
            {
                return false;
            }

            return transform.parent == buoyancyTransform;
        }
    }

    public SubmersionState SubmersionState { get { return submersionState; } }

    private void Awake()
    {
        playerNetwork = GetComponent<Network_Player>();

        // Get components
        waterFloatDravelin = GetComponent<WaterFloatDravelin2>();
        controller = GetComponent<CharacterController>();

        originalControllerColliderHeight = controller.height;
        // The pivot position is captured once so the crouch camera offset is always measured from
        // the standing height.
        originalPlayerPivotPosition = playerNetwork.playerPivot.localPosition;
    }


    // Use this for initialization
    void Start () {
        camTransform = playerNetwork.CameraTransform;

        if(GameManager.Singleton != null)
        {
            buoyancyTransform = GameManager.Singleton.lockedPivot;
        }
        

        waterCamera = playerNetwork.CameraTransform.GetComponent<WaterCamera>();

        if (playerNetwork.IsLocalPlayer)
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);

        eventInstance_jump = RuntimeManager.CreateInstance(eventRef_Jump);
        eventInstance_land = RuntimeManager.CreateInstance(eventRef_LandGround);

        // Both events are attached to the player just below its origin, so jump and land sounds
        // follow the player around.
        RuntimeManager.AttachInstanceToGameObject(eventInstance_land, transform, -Vector3.up);
        RuntimeManager.AttachInstanceToGameObject(eventInstance_jump, transform, -Vector3.up);

        lastPlayedFootstepPos = transform.position;
    }
	

    /// <summary>
    /// checks after collision
    /// </summary>
    /// <param name="hit"></param>
    private void OnControllerColliderHit( ControllerColliderHit hit )
    {
        // The normal's y is stored as the ground angle. 1 means flat ground and lower values mean
        // steeper ground.
        this.currentGroundAngle = hit.normal.y;
        this.groundAngle = hit.normal.normalized;
        this.groundPoint = hit.point;
    }

    private void Update()
    {
        // control movement
        if(playerNetwork.IsLocalPlayer)
        {
            //check the output you get from camera is less than it really is
            //because our player moves up-down with the characterController's pivot,
            //but camera has its own pivot as well. so we should check where the camera is rather than the controller
            float previousState = waterFloatDravelin.PrevYPos;
            float value = playerNetwork.Camera.transform.position.y;
            if (value > previousState)
            {
                CameraSubmersionChanged(SubmersionState.None, !GameManager.UseCheats ? true : !playerNetwork.flightCamera.enabled);
            }
            if (value <= previousState)
            {
                CameraSubmersionChanged(SubmersionState.Full, !GameManager.UseCheats ? true : !playerNetwork.flightCamera.enabled);
            }

            // Cant controll when dead
            if (!playerNetwork.PlayerScript.IsDead)
            {
                // CONTROLL MOVEMENT
                if (controllerType == ControllerType.Ground)
                    GroundControll();
                else if (controllerType == ControllerType.Water)
                    WaterControll();

                // MOVE PLAYER
                controller.Move(moveDirection * Time.deltaTime);

                HandleSlopes();
            }
        }

        // others
        else
        {
            // This is the last pos of the player
            Vector3 lastPos = transform.position;

            // Remote players are only interpolated toward the network pose when they are not
            // sleeping, not dead and not seated. Position lerps in raft-local space while
            // parented, so the raft's own motion is not smoothed away.
            if (playerNetwork.BedComponent != null && !playerNetwork.BedComponent.Sleeping && !playerNetwork.PlayerScript.IsDead && playerNetwork.PlayerNetworkManager.currentChair == null)
            {
                // CORRECT THE PLAYER BASED ON NETWORK INPUT
                float yAngle = Mathf.LerpAngle(transform.eulerAngles.y, networkRotationY, Time.deltaTime * network_rotationLerpSpeed);// get smooth lerp
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, yAngle, transform.eulerAngles.z);// use smooth lerp value  

                // CORRECT X ROTATION -> swimming
                if(controllerType == ControllerType.Water)
                {
                    Vector3 rotation = playerNetwork.playerPivot.eulerAngles;
                    rotation.x = Mathf.LerpAngle(rotation.x, networkRotationX, Time.deltaTime * network_rotationLerpSpeed);
                    playerNetwork.playerPivot.eulerAngles = rotation;
                }

                // LERP POSITION
                if (HasRaftAsParent)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, Time.deltaTime * network_movementLerpSpeed);
                }
                else
                {
                    transform.position = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * network_movementLerpSpeed);
                }
            }


            if (controller.isGrounded)
            {
                playerNetwork.Animator.animTargetVelocity.y = 0;
                playerNetwork.Animator.anim.SetFloat("VelocityY", 0);
            }

            // Getting the move distance and setting moving bool
            float magnitude = (transform.position - lastPos).magnitude;
            moving = magnitude > moveMagLimit;

            SetGroundMaterial();

            HandleFootstepSound();
            HandleSwimSound();
        }

        // Crouching divides the collider height by crouchHeight and lowers the center by half the
        // removed height, keeping the feet fixed. For example, height 2 with crouchHeight 2 gives
        // height 1 and center y -0.5, so the bottom stays at -1. A crouchHeight of zero would make
        // the height infinite.
        controller.height = crouching ? originalControllerColliderHeight / crouchHeight : originalControllerColliderHeight;
        controller.center = crouching ? new Vector3(0, -originalControllerColliderHeight / (crouchHeight * 2), 0) : Vector3.zero;


        // always control camera
        if(playerNetwork.IsLocalPlayer)
        {
            Vector3 crouchPos = originalPlayerPivotPosition;
            crouchPos.y -= crouchHeightCamera;

            Vector3 targetCameraPos = crouching ? crouchPos : originalPlayerPivotPosition;

            playerNetwork.playerPivot.localPosition = Vector3.MoveTowards(playerNetwork.playerPivot.localPosition, targetCameraPos, Time.deltaTime * crouchSpeed);
        }

        // dead behaviour
        if (playerNetwork.PlayerScript.IsDead)
        {
            RaycastHit hit;
            // A dead player over ground within 1 unit is parented to the raft and frozen.
            // Otherwise they are unparented, and they either fall under gravity, float at the
            // surface, or stay frozen if they died underwater.
            bool isGrounded = Physics.Raycast(transform.position, Vector3.down, out hit, 1f, LayerMasks.MASK_GroundMask);

            if (isGrounded)
            {
                waterFloatDravelin.setToSurface = false;

                if (!HasRaftAsParent)
                    transform.SetParent(buoyancyTransform);

                controller.enabled = false;
                yVelocity = 0;
            }
            else
            {
                if (transform.parent != null)
                    transform.SetParent(null);

                waterFloatDravelin.setToSurface = controllerType == ControllerType.Water && !playerNetwork.PlayerScript.diedUnderWater;

                if (!waterFloatDravelin.setToSurface && !playerNetwork.PlayerScript.diedUnderWater)
                {
                    controller.enabled = true;
                    yVelocity -= gravity * Time.deltaTime;
                    controller.Move(Vector3.up * yVelocity * Time.deltaTime);
                }
                else
                {
                    controller.enabled = false;
                    yVelocity = 0;
                }
            }
            playerNetwork.Animator.anim.SetBool("InWater", controllerType == ControllerType.Water);
            playerNetwork.Animator.anim.SetBool("InAir", !isGrounded);                 
        }

        HandleRotationOfPlayer();
    }

    private void OnDestroy()
    {
        // Both event instances are stopped at once and released together with the player.
        eventInstance_jump.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
        eventInstance_land.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Ladder")
        {
            climbing = true;
            ladder = other.transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Ladder")
        {
            climbing = false;
            ladder = null;
        }
    }

    public void SubmersionChanged()
    {
    }

    public void CameraSubmersionChanged(SubmersionState state, bool setControllerType)
    {
        if (!playerNetwork.IsLocalPlayer) return;

        if (submersionState != state)
        {            

            //set Partial to Full for better control
            if (state == SubmersionState.Partial)
            {
                state = SubmersionState.Full;
            }

            submersionState = state;
            if (CameraSubmersionAction != null)
            {
                CameraSubmersionAction.Invoke(submersionState);
            }
        }

        //set the sammersion state of controller
        if (setControllerType)
        {
            // Only Full submersion switches to water control. Going back to ground happens in
            // WaterControll when the player is grounded or jumps at the surface.
            switch (submersionState)
            {
                case SubmersionState.None:
                    break;
                case SubmersionState.Partial:
                    break;
                case SubmersionState.Full:
                    SwitchControllerType(ControllerType.Water);
                    break;
            }
        }
    }

    public void SetNetworkProperties(Message_Player_Update msg)
    {
        // Walk animation
        if (playerNetwork.Animator != null)
        {
            if (msg.animVelocityX != 0 || msg.animVelocityZ != 0)
                playerNetwork.Animator.anim.SetFloat("MoveSpeed", 1);
            else
                playerNetwork.Animator.anim.SetFloat("MoveSpeed", 0);
        }
        networkPosition = new Vector3(msg.posX, msg.posY, msg.posZ);
        networkRotationX = msg.rotX;
        networkRotationY = msg.rotY;

        if (controllerType != msg.controllerType)
        {
            SwitchControllerType(msg.controllerType);
        }

        // SET PARENT
        if (!playerNetwork.PlayerScript.IsDead)
        {
            // The parent follows the sender's raftAsParent flag so that networkPosition is read in
            // the right space, local or world. Dead players keep their current parent.
            if (msg.raftAsParent && transform.parent != buoyancyTransform)
            {
                transform.SetParent(buoyancyTransform);
            }
            else if (!msg.raftAsParent && transform.parent == buoyancyTransform)
            {
                transform.SetParent(null);
            }
        }

        // Jump SOUND
        if (controllerType == ControllerType.Ground)
        {
            // Remote jump sounds are played from the Jump animation trigger, and only in ground
            // mode.
            for (int i = 0; i < msg.anim_triggers.Length; i++)
            {
                if (msg.anim_triggers[i] == "Jump")
                {
                    FMODUnity.RuntimeManager.PlayOneShot(eventRef_Jump, transform.position);
                }
            }
        }

        // Land sound
        if (msg.justLanded)
        {
            eventInstance_land.start();
        }

        crouching = msg.animCrouching;
    }

    /// <summary>
    /// set the new position to be used by networkmessage
    /// </summary>
    /// <param name="position"></param>
    public void SetNetworkPosition(Vector3 position)
    {
        this.networkPosition = position;
    }

    /// <summary>
    /// The charactercontroller cant walk down slopes so that has to be manually :(
    /// </summary>
    private void HandleSlopes()
    {
        if (controllerType == ControllerType.Ground)
        {

            Debug.DrawRay(groundPoint, groundAngle, Color.magenta);
            
            // Try to stick to ground
            if (!climbing && !controller.isGrounded && !recentlyJumped)
            {
                RaycastHit hit;
                Vector3 fromPos = transform.position - Vector3.up * (controller.height / 2);
                bool isGrounded = Physics.Raycast(fromPos, Vector3.down, out hit, downwardSlopeRayLength, LayerMasks.MASK_GroundMask);
                Debug.DrawRay(fromPos, Vector3.down * downwardSlopeRayLength, !isGrounded ? Color.yellow : Color.red);
                if (isGrounded)
                    if(hit.distance >= slopeMinDistance)
                        controller.Move(Vector3.down * hit.distance);
            }
            // Stop moving downward slopes 
            else if (currentGroundAngle <= minValidGroundAngle && !climbing && !recentlyJumped && groundAngle != Vector3.zero)
            {
                controller.Move(Vector3.down + groundAngle * Time.deltaTime);
                groundAngle = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// handle the player rotations
    /// </summary>
    private void HandleRotationOfPlayer()
    {
        // Other players
        if (!playerNetwork.IsLocalPlayer)
        {
            // Remote players keep only yaw in local space. Pitch for swimming is applied to
            // playerPivot instead.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        }
        // This is the local player, and script is not being setup etc -> player is alive and moving around
        else if(controllerType == ControllerType.Ground)
        {
            if (playerNetwork.BlockCreator.aimingWithPlaceable)
            {
                transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
            }
            else if (!playerNetwork.RessurectComponent.BeingCarried && !Player.LocalPlayerIsDead)
            {
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            }
        }

    }

    /// <summary>
    /// choose what to do if player is moving around on ground
    /// </summary>
    private void GroundControll()
    {
        SetCorrectGroundParent();
        SetGroundMaterial();
        
        // Stop climbing if ladder doesnt exist
        if (climbing && ladder == null)
        {
            climbing = false;
        }

        // Set target velocity and moveSpeed based on wellbeing
        sprinting = MyInput.GetButton("Sprint");

        Vector3 forwardMove = new Vector3(MyInput.GetAxis("Strafe"), 0, MyInput.GetAxis("Walk"));
        moving = (forwardMove != Vector3.zero);

        // Crouch button
        bool crouched = MyInput.GetButton("Crouch");
        if (crouched)
        {
            crouching = true;
        }

        // Check if obstruction over player
        bool obstructionAbove = false;
        if (crouching)
        {
            RaycastHit hit;
            obstructionAbove = Physics.BoxCast(transform.position - Vector3.up * 0.25f, Vector3.one / 8, Vector3.up, out hit, Quaternion.identity, originalControllerColliderHeight / 2, LayerMasks.MASK_GroundMask);
            Debug.DrawLine(transform.position, transform.position + Vector3.up * (originalControllerColliderHeight / 2), obstructionAbove ? Color.red : Color.green, 1);

            // Crouching ends only when the button is released and the upward box cast finds no
            // room problem. A low ceiling keeps the player crouched even without input.
            if (!obstructionAbove && !crouched)
                crouching = false;
        }

        // Not climbing is default
        if(!climbing)
            moveDirection = transform.right * forwardMove.x + transform.forward * forwardMove.z;

        // if climbing compaire to camera forward
        else
            moveDirection = (camTransform.forward.normalized * forwardMove.z) + (camTransform.right * forwardMove.x);   

        // Check jump / falling statements (Also calculates gravity)
        if (controller.isGrounded && !climbing)
        {

            // Only a fall faster than 4 units per second plays the landing sound and sets
            // justLanded. Small steps and slope snaps land silently. This must run before
            // yVelocity is reset to zero on the next line.
            if (yVelocity < -4)
            {
                eventInstance_land.start();
                justLanded = true;
            }

            yVelocity = 0;

            // Limit jump cooldown and limit direction (not allowed to jump straight up a slope)
            if (MyInput.GetButton("Jump") && !recentlyJumped && !obstructionAbove && currentGroundAngle >= minValidGroundAngle)
            {
                recentlyJumped = true;
                playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Jump, false);
                CancelInvoke("ResetJump");
                Invoke("ResetJump", jumpCooldown);

                // Jump message    
                yVelocity = jumpSpeed;

                // Jump sound
                eventInstance_jump.start();
            }
        }
        else
        {
            yVelocity -= gravity * Time.deltaTime;
        }

        if (climbing)
        {
            yVelocity = 0;
        }

        // Get the move vector and send it to animator here
        // transform camera eulerAngles (from [0,360] to [-360,360]
        float currentXAngle = camTransform.eulerAngles.x > 180 ? -(360.0f - camTransform.eulerAngles.x) : camTransform.eulerAngles.x;
        Vector4 moveVector = Vector4.zero;
        // When walking backwards the strafe sign is flipped so the animation blend tree mirrors
        // correctly.
        moveVector.x = forwardMove.z < 0 ? -forwardMove.x : forwardMove.x; // if walking backwards, flip the x movement
        moveVector.y = yVelocity;
        moveVector.z = forwardMove.z;
        moveVector.w = Helper.MapValue(playerNetwork.PlayerScript.mouseLookYScript.minimumY, playerNetwork.PlayerScript.mouseLookYScript.maximumY, currentXAngle, -1.0f, 1.0f); // the rotation on the x-axis of the camera

        
        if (Stat_WellBeing.Factor == WellBeing.Bad)
            moveVector = moveVector * 0.5f;

        playerNetwork.Animator.anim.SetBool("InAir", !controller.isGrounded);
        playerNetwork.Animator.SetAnimVelocity(moveVector);
        playerNetwork.Animator.anim.SetFloat("MoveSpeed", forwardMove.x != 0 || forwardMove.z != 0 ? 1 : 0);
        playerNetwork.Animator.anim.SetBool("Crouching", crouching);

        float moveSpeed = sprinting ? sprintSpeed : normalSpeed;
        // Being in bad wellbeing or crouching overrides sprinting. In both cases speed is
        // normalSpeed times groundSpeedMultiplier.
        if (Stat_WellBeing.Factor == WellBeing.Bad || crouching)
        {
            moveSpeed = normalSpeed * Stat_WellBeing.groundSpeedMultiplier;
        }

        if (climbing && moving)
        {
            // While on a ladder and moving forward or back, vertical movement is forced upward
            // unless the look direction already points steeply down. The vector is then
            // normalised, so speed stays at moveSpeed.
            if(moveDirection.y >= -0.5f && forwardMove.z != 0)
                moveDirection.y = 1;
        }

        moveDirection.Normalize();
        moveDirection *= moveSpeed;

        // Set camera bob speed
        float camBobSpeed = 0;
        if (forwardMove == Vector3.zero)
            camBobSpeed = 0.15f;
        else
        {
            camBobSpeed = sprinting ? sprintSpeed / normalSpeed : 1;
            if (Stat_WellBeing.Factor == WellBeing.Bad)
            {
                camBobSpeed *= Stat_WellBeing.groundSpeedMultiplier;
            }
        }
        playerNetwork.cameraBobAnimator.SetFloat("Speed", camBobSpeed);

        // Add gravity/current yspeed at the end
        if (!climbing)
        {
            moveDirection.y = yVelocity;
        }

        HandleFootstepSound();
   }

    /// <summary>
    /// choose what to do if player is moving around in water
    /// </summary>
    private void WaterControll()
    {
        Vector3 moveInput = new Vector3(MyInput.GetAxis("Strafe"), 0, MyInput.GetAxis("Walk"));
        moving = (moveInput != Vector3.zero);

        moveDirection = (camTransform.forward.normalized * moveInput.z) + (camTransform.right * moveInput.x);

        // After entering the water, any leftover fall or jump speed eases to zero at
        // stopGravitySpeed. Below 0.1 it snaps to exactly zero, because the swim-up input and
        // setToSurface both require yVelocity to be zero.
        if (yVelocity != 0)
        {
            yVelocity = Mathf.Lerp(yVelocity, 0, Time.deltaTime * stopGravitySpeed);
            if (Mathf.Abs(yVelocity) <= 0.1f)
                yVelocity = 0;
        }
        else
        {
            if (MyInput.GetButton("Jump") && submersionState != SubmersionState.None)
            {
                moveDirection.y = 1;
                moving = true;
            }
        }

        // Swim down (v debug v)
        if (MyInput.GetButton("LeftControl"))
        {
            moveDirection.y = -1;
            moving = true;
        }


        // At the surface, touching ground or pressing jump returns to ground control. A jump
        // launches at 1.25 times jumpSpeed. Upward or shallow vertical input is cancelled so the
        // player floats rather than leaving the water.
        if (submersionState == SubmersionState.None)
        {
            // do bounce on the water surface
            if (controller.isGrounded)
            {
                SwitchControllerType(ControllerType.Ground);
            }
            else if (MyInput.GetButtonDown("Jump"))
            {
                SwitchControllerType(ControllerType.Ground);
                yVelocity = jumpSpeed * 1.25f;
            }

            if (moveDirection.y > -0.5f)
            {
                moveDirection.y = 0;
            }
        }
        
        // The float component holds the player on the surface only when they are in water control,
        // at the surface, not diving and not still carrying vertical speed.
        waterFloatDravelin.setToSurface = (controllerType == ControllerType.Water && submersionState == SubmersionState.None && moveDirection.y >= 0 && yVelocity == 0);


        playerNetwork.Animator.SetAnimVelocity(new Vector3(moveInput.x, 0, moveInput.z));

        float moveSpeed = swimSpeed;
        if (Stat_WellBeing.Factor == WellBeing.Bad)
        {
            moveSpeed = swimSpeed * Stat_WellBeing.swimSpeedMultiplier;
        }

        moveDirection.Normalize();
        moveDirection *= moveSpeed;

        // Set camera bob speed
        float camBobSpeed = 0f;
        if (moving)
            camBobSpeed = 0.5f;
        else
        {
            camBobSpeed = 1;
            if(Stat_WellBeing.Factor == WellBeing.Bad)
            {
                camBobSpeed *= Stat_WellBeing.swimSpeedMultiplier;
            }
        }
        playerNetwork.cameraBobAnimator.SetFloat("Speed", camBobSpeed);

        // Add gravity/current yspeed at the end
        if (yVelocity != 0)
            moveDirection.y = yVelocity;

        HandleSwimSound();
    }

    public void SetCorrectGroundParent() 
    {
        if (buoyancyTransform == null && GameManager.Singleton != null)
            buoyancyTransform = GameManager.Singleton.lockedPivot;

        RaycastHit hit;
        bool isOnNonBlock = false;
        // The sphere cast reaches 100 units plus the build height limit, so a player anywhere
        // above the raft stays attached to it. Ground on a non-raft layer, or no ground at all
        // while airborne, detaches the player.
        bool foundGround = Physics.SphereCast(transform.position, 0.5f, Vector3.down, out hit, 100 + BlockCreator.MaxHeight, LayerMasks.MASK_GroundMask);

        if (foundGround)
        {
            isOnNonBlock = Helper.ObjectIsOnLayer(hit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft);
            if (!isOnNonBlock)
            {
                // The player is re-parented when attached to anything other than the raft
                // transform, and the method returns early so the detach check below cannot undo
                // it.
                if (transform.parent == null || !HasRaftAsParent) // if player is not parented or player is parented to something else (an exit raft instance)
                {
                    transform.SetParent(buoyancyTransform);
                    return;
                }
            }
        }
       
        if ((!foundGround && !controller.isGrounded && transform.parent != null) || (foundGround && isOnNonBlock))
        {
            transform.SetParent(null);
        }
    }

    private void SetGroundMaterial()
    {
        RaycastHit hit;
        bool foundGround = Physics.Raycast(transform.position, Vector3.down, out hit, groundRayLength, LayerMasks.MASK_GroundMask);

        if (foundGround)
        {
            // The footstep, jump and land events receive material 2 for non-raft ground and 1 for
            // raft ground.
            float materialID = Helper.ObjectIsOnLayer(hit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft) ? 2 : 1;

            eventEmitter_footstep.SetParameter("material", materialID);

            eventInstance_jump.setParameterValue("material", materialID);

            eventInstance_land.setParameterValue("material", materialID);
        }
    }

    /// <summary>
    /// reset jump flag so player can jump again (after a cooldown)
    /// </summary>
    private void ResetJump ()
    {
        recentlyJumped = false;
    }

    public void SwitchControllerType(ControllerType newType)
    {
        if (newType == controllerType) return;
        // While the player is being carried the type is frozen, including when a network message
        // asks for a change.
        if (playerNetwork.RessurectComponent.BeingCarried) return;


        switch (newType)
        {
            case ControllerType.Ground:
                waterFloatDravelin.setToSurface = false;

                if (playerNetwork.IsLocalPlayer)
                {
                    playerNetwork.cameraBobAnimator.SetBool("InWater", false);
                }
                
                playerNetwork.Animator.anim.SetBool("InWater", false);

                if (!playerNetwork.IsLocalPlayer)
                {
                    Vector3 rotation = playerNetwork.playerPivot.eulerAngles;
                    rotation.x = 0;
                    playerNetwork.playerPivot.eulerAngles = rotation;
                }

                // The water splash sound plays on both transitions. The particle effect is shown
                // only for remote players.
                FMODUnity.RuntimeManager.PlayOneShot(eventRef_LandWater, transform.position);
                if (!playerNetwork.IsLocalPlayer)
                    ParticleManager.PlaySystem("WaterSplash_Player", transform.position, true);

                break;

            case ControllerType.Water:
                // A player parented to the raft never switches to water control. The return skips
                // the controllerType assignment, so the type stays unchanged.
                if (HasRaftAsParent) return;

                crouching = false;
                if (playerNetwork.IsLocalPlayer)
                    playerNetwork.cameraBobAnimator.SetBool("InWater", true);

                playerNetwork.Animator.anim.SetBool("InWater", true);
                playerNetwork.Animator.anim.SetBool("InAir", false); // If swimming not in air
                playerNetwork.Animator.anim.SetBool("Crouching", false); // Swimming not crouched

                FMODUnity.RuntimeManager.PlayOneShot(eventRef_LandWater, transform.position);

                if(!playerNetwork.IsLocalPlayer)
                    ParticleManager.PlaySystem("WaterSplash_Player", transform.position, true);

                break;
        }
        this.controllerType = newType;
    }
    private void HandleFootstepSound()
    {
        if (controllerType != ControllerType.Ground)
            return;

        if (!controller.isGrounded)
            return;

        bool raftAsParent = HasRaftAsParent;

        // local player, not moving
        if (!moving)
        {
            // Step distance is measured in raft-local space while parented, so the raft drifting
            // does not trigger footsteps. The y difference is ignored, so only horizontal travel
            // counts.
            lastPlayedFootstepPos = raftAsParent ? transform.localPosition : transform.position;
            return;
        }

        Vector3 currentPos = raftAsParent ? transform.localPosition : transform.position;
        currentPos.y = lastPlayedFootstepPos.y;

        float distance = Vector3.Distance(lastPlayedFootstepPos, currentPos);

        // Play step if distance is far enough
        if (distance >= stepDistance)
        {
            lastPlayedFootstepPos = raftAsParent ? transform.localPosition : transform.position;

            eventEmitter_footstep.Play();
        }
    }
    private void HandleSwimSound()
    {
        if (controllerType != ControllerType.Water)
            return;

        // local player, not moving
        if (!moving)
        {
            // The swim sound shares lastPlayedFootstepPos with footsteps and always works in world
            // space.
            lastPlayedFootstepPos = transform.position;
            return;
        }

        Vector3 currentPos = transform.position;

        float distance = Vector3.Distance(lastPlayedFootstepPos, currentPos);

        // Play step if distance is far enough
        if (distance >= swimStepDistance)
        {
            lastPlayedFootstepPos = transform.position;

            eventEmitter_swim.Play();
        }
    }
}
