/*
 * Reports death through the stats' health and kills by setting that health to zero after a delay.
 * Before that, it records whether the controller was fully under water.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The player's life: alive while the stats hold health.
/// </summary>
public class Player : MonoBehaviour
{
    public const float UseDistance = 2.5f;

    public MouseLook mouseLookYScript;
    public bool diedUnderWater;

    private Network_Player playerNetwork;

    public static bool LocalPlayerIsDead
    {
        get
        {
            Network_Player player = ComponentManager<Network_Player>.Value;
            // This is false when no Network_Player is registered.
            return player != null && player.PlayerScript.IsDead;
        }
    }

    public bool IsDead => playerNetwork.Stats.IsDead;

    private void Awake()
    {
        playerNetwork = GetComponent<Network_Player>();
    }

    public IEnumerator KillLater(float delay, bool instant, bool respawn)
    {
        yield return new WaitForSeconds(delay);
        Kill();
    }

    private void Kill()
    {
        // This is read before health drops to zero, so it reflects the submersion state at the
        // moment of death.
        diedUnderWater = playerNetwork.Controller.SubmersionState == UltimateWater.SubmersionState.Full;
        playerNetwork.Stats.stat_health.Value = 0f;
    }
}
