using UnityEngine;

/// <summary>
/// A rope drawn between two points.
/// </summary>
public class Rope : MonoBehaviour
{
    public bool autoTileMaterial;
    public Vector3[] positions = new Vector3[2];

    public void SetPosition(int index, Transform point)
    {
        positions[index] = point.position;
    }
}
