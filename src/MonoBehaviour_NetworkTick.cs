using UnityEngine;

/// <summary>
/// Sends its update to the other players at each network tick.
/// </summary>
public class MonoBehaviour_NetworkTick : MonoBehaviour_Network
{
    [SerializeField] private float networkTickRate = 0.1f;
    private float networkTickTimer;

    public void UpdateNetworkTick()
    {
        networkTickTimer += Time.deltaTime;
        if (networkTickTimer < networkTickRate) return;
        networkTickTimer = 0f;
        Serialize_Update();
        SendMessagesToOthers();
    }
}
