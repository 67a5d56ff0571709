using UnityEngine;

/// <summary>
/// A behaviour that is saved with the world: Serialize_Save gives its record, or null.
/// </summary>
public class MonoBehaviour_ID : MonoBehaviour
{
    public virtual RGD Serialize_Save()
    {
        return null;
    }
}
