using System;
using UnityEngine;

/// <summary>
/// A value between 0 and Max, such as health or hunger.
/// </summary>
[Serializable]
public class Stat
{
    public float Max = 100f;
    [SerializeField] private float value = 100f;

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp(value, 0f, Max); }
    }
}
