using UnityEngine;

/// <summary>
/// The sea: a flat surface at this object's height. WaterTime drives the waves and is kept the
/// same on every peer.
/// </summary>
public class Network_Water : MonoBehaviour
{
    [SerializeField] private float maxTimeDifference = 1f;

    public float WaterTime { get; private set; }

    private void Awake()
    {
        ComponentManager<Network_Water>.Value = this;
    }

    private void Update()
    {
        WaterTime += Time.deltaTime;
    }

    public void SetWaterTime(float time)
    {
        WaterTime = time;
    }

    /// <summary>
    /// The host's time corrects this peer's only when they have drifted apart.
    /// </summary>
    public void SetNetworkWaterTime(float time)
    {
        if (Mathf.Abs(time - WaterTime) > maxTimeDifference)
        {
            WaterTime = time;
        }
    }
}
