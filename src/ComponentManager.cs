using UnityEngine;

/// <summary>
/// The one live instance of T; each manager sets it in Awake. A component that does not register
/// itself (an asset's, such as the sky) is found in the scene on first use.
/// </summary>
public static class ComponentManager<T> where T : Object
{
    private static T value;

    public static T Value
    {
        get
        {
            if (value == null)
            {
                value = Object.FindObjectOfType<T>();
            }
            return value;
        }
        set { ComponentManager<T>.value = value; }
    }
}
