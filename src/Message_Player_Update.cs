/*
 * Captures a player's position, view angles, animation velocity, controller state and queued
 * animation triggers as flat fields to send.
 */
using System;
using UnityEngine;

/// <summary>
/// The local player's state, sent each network tick; the position is in raft space while on the raft.
/// </summary>
[Serializable]
public class Message_Player_Update : Message_NetworkBehaviour
{
    /// <summary>
    /// Plain floats keep the position serializable without a vector type.
    /// </summary>
    public float posX, posY, posZ;
    /// <summary>
    /// rotX is the camera's pitch and rotY the body's yaw.
    /// </summary>
    public float rotX, rotY;
    public float animVelocityX, animVelocityZ;
    public ControllerType controllerType;
    public bool raftAsParent;
    public bool justLanded;
    public bool animCrouching;
    public string[] anim_triggers;

    public Message_Player_Update(Messages type, Network_Player player) : base(type, player)
    {
        PersonController controller = player.Controller;
        raftAsParent = controller.HasRaftAsParent;
        Vector3 position = raftAsParent ? player.transform.localPosition : player.transform.position;
        posX = position.x;
        posY = position.y;
        posZ = position.z;
        rotX = player.CameraTransform.eulerAngles.x;
        rotY = player.transform.eulerAngles.y;
        animVelocityX = player.Animator.animTargetVelocity.x;
        animVelocityZ = player.Animator.animTargetVelocity.z;
        controllerType = controller.controllerType;
        // Network_Player.Serialize_Update clears justLanded right after this is built, so a
        // landing is sent in only one update.
        justLanded = controller.justLanded;
        animCrouching = controller.crouching;
        anim_triggers = player.Animator.TakeTriggers();
    }
}
