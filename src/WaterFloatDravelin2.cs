using UnityEngine;

/// <summary>
/// Samples the water height under the object each frame; with setToSurface it holds the object there.
/// </summary>
public class WaterFloatDravelin2 : MonoBehaviour
{
    public bool setToSurface;

    public float PrevYPos { get; private set; }

    private void Update()
    {
        if (setToSurface)
        {
            Vector3 position = transform.position;
            position.y = PrevYPos;
            transform.position = position;
        }
    }

    private void LateUpdate()
    {
        Network_Water water = ComponentManager<Network_Water>.Value;
        PrevYPos = water != null ? water.transform.position.y : 0f;
    }
}
