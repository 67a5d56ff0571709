/*
 * Each Awake stores its instance as Singleton, so the last instance to awaken wins.
 */
using UnityEngine;

public class SingletonGeneric<T> : MonoBehaviour where T : SingletonGeneric<T>
{
    public static T Singleton { get; private set; }

    protected virtual void Awake()
    {
        Singleton = (T)this;
    }
}
