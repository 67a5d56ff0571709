/*
 * Registers itself in ComponentManager on Awake and holds control settings, which default to
 * sensitivity 1 with mouse Y not inverted.
 */
using System;
using UnityEngine;

public class Settings : MonoBehaviour
{
    public ControlSettings controls = new ControlSettings();

    private void Awake()
    {
        ComponentManager<Settings>.Value = this;
    }
}

[Serializable]
public class ControlSettings
{
    public float MouseSensitivity = 1f;
    public bool InvertMouseY;
}
