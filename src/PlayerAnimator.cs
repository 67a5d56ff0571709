/*
 * Sets animator triggers and four velocity floats. Every trigger not marked local-only is queued
 * so that TakeTriggers can hand it over once and then clear it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the player's animator; the triggers it sets are sent on with the next player update.
/// </summary>
public class PlayerAnimator : MonoBehaviour
{
    public Animator anim;
    public Vector4 animTargetVelocity;

    private readonly List<string> triggers = new List<string>();

    public void SetAnimation(PlayerAnimation animation, bool localOnly)
    {
        // For example, Trigger_Jump becomes the animator parameter Jump.
        string trigger = animation.ToString().Replace("Trigger_", string.Empty);
        anim.SetTrigger(trigger);
        if (!localOnly)
        {
            triggers.Add(trigger);
        }
    }

    public void SetAnimVelocity(Vector4 velocity)
    {
        animTargetVelocity = velocity;
        anim.SetFloat("VelocityX", velocity.x);
        anim.SetFloat("VelocityY", velocity.y);
        anim.SetFloat("VelocityZ", velocity.z);
        anim.SetFloat("VelocityW", velocity.w);
    }

    /// <summary>
    /// A second call with no new triggers in between returns an empty array.
    /// </summary>
    public string[] TakeTriggers()
    {
        string[] taken = triggers.ToArray();
        triggers.Clear();
        return taken;
    }
}
