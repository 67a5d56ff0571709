using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's key bindings over the engine's Input. Movement axes are the engine's axes of the same name.
/// </summary>
public static class MyInput
{
    public static Dictionary<string, Keybind> Keybinds = new Dictionary<string, Keybind>
    {
        { "Jump", new Keybind(KeyCode.Space) },
        { "Sprint", new Keybind(KeyCode.LeftShift) },
        { "Crouch", new Keybind(KeyCode.C) },
        { "Interact", new Keybind(KeyCode.E) },
        { "LeftControl", new Keybind(KeyCode.LeftControl) }
    };

    public static bool GetButton(string name)
    {
        return Input.GetKey(Keybinds[name].MainKey);
    }

    public static bool GetButtonDown(string name)
    {
        return Input.GetKeyDown(Keybinds[name].MainKey);
    }

    public static float GetAxis(string name)
    {
        return Input.GetAxis(name);
    }
}

public class Keybind
{
    public KeyCode MainKey;

    public Keybind(KeyCode mainKey)
    {
        MainKey = mainKey;
    }
}
