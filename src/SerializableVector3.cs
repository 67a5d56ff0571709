/*
 * Holds a Vector3 as three public floats; Value builds a new Vector3 from them on each read.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    public SerializableVector3(Vector3 vector)
    {
        x = vector.x;
        y = vector.y;
        z = vector.z;
    }

    public Vector3 Value
    {
        get { return new Vector3(x, y, z); }
    }
}
