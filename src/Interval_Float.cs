/*
 * A serializable float range that picks a value between its ends by Mathf.Lerp.
 */
using System;
using UnityEngine;

[Serializable]
public class Interval_Float
{
    public float minValue;
    public float maxValue;

    public float GetValueFromNormalized(float normalizedValue)
    {
        return Mathf.Lerp(minValue, maxValue, normalizedValue);
    }
}
